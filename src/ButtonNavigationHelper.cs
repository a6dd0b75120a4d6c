/// <summary>
/// This is a utility class used by AUILevelSelectButton to handle UIController navigation.
/// When a level select button is given focus, it populates an instance of this class and passes
/// it off to the UIController to handle navigation, allowing levels to be traversed using the DPad.
/// </summary>
public class ButtonNavigationHelper
{
    /// <summary>
    /// Plain holder for the four neighbour buttons, one per DPad direction. It has no logic of its
    /// own and is filled by whoever builds it.
    /// </summary>
    public AUILevelSelectButton   LeftButton;
    public AUILevelSelectButton   RightButton;
    public AUILevelSelectButton   UpButton;
    public AUILevelSelectButton   DownButton;
}
