/*
 * Base for level select buttons: it holds the level, story, world-edge flags and previous
 * neighbour, and exposes two events through which a button asks for a story, or a level plus bonus
 * flag, to be selected. Every setup and state-change member is an empty virtual hook, so the base
 * supplies only the backing fields and a helper that arms the wrong-input colour animation from a
 * serialized curve.
 */
using LanreTec;

using UnityEngine;

using UnityEngine.Events;
using UnityEngine.EventSystems;


public abstract class AUILevelSelectButton : UIButton
{
    /// <summary>Invoked to request level selection against the current story</summary>
    public readonly AEvent<StoryData> OnStoryRequested = new AEvent<StoryData>();
    /// <summary>Invoked to request the selection of a certain level and the bonus flag</summary>
    public readonly AEvent<LevelData, bool> OnLevelRequested = new AEvent<LevelData, bool>();

    /// <summary>True if this button represents the first level in its world</summary>
    public bool IsFirstInWorld => m_IsFirstInWorld;
    /// <summary>True if this button represents the last level in its world</summary>
    public bool IsLastInWorld => m_IsLastInWorld;
    /// <summary>True if this button represens a bonus level</summary>
    public bool IsBonus => m_IsBonus;

    /// <summary>The level data associated with this button</summary>
    public LevelData Level => m_Level;
    /// <summary>The story data associated with this button</summary>
    public StoryData StoryData => m_StoryData;

    /// <summary>The previous neighbour in 1D-navigation order</summary>
    public AUILevelSelectButton PrevNeighbourButton => m_PrevNeighbourButton;
    /// <summary>The navigation helper of this button</summary>
    public ButtonNavigationHelper NavHelper => m_NavigationHelper;

    protected LevelSelectData m_SelectData;
    /// <summary>
    /// Length of the wrong-input animation in seconds; the 0.2 default holds only until
    /// SetupAnimation replaces it with the time of the colour curve's last key.
    /// </summary>
    protected float m_TimeStamp = 0.2f;
    protected bool m_IsFirstInWorld;
    protected bool m_IsLastInWorld;
    protected bool m_IsBonus;
    protected LevelData m_Level;
    protected StoryData m_StoryData;
    /// <summary>
    /// Not assigned in this class, so it stays null until a subclass sets it; it links this button
    /// back to the one before it in single-line navigation order.
    /// </summary>
    protected AUILevelSelectButton m_PrevNeighbourButton;
    protected ButtonNavigationHelper m_NavigationHelper;
    protected UILevelSelectPanel m_LevelSelectPanel;


    #region Setup/Data update

    /// <summary>Template method to initialize this button for a certain level select panel</summary>
    public virtual void Initialize(  UILevelSelectPanel levelSelectPanel )
    {
        // Both Initialize overloads only run the base UIButton setup, so an override should still
        // call base to keep that setup.
        base.Initialize();
    }

    /// <summary>Template method to initialize this button for a certain world</summary>
    public virtual void Initialize( WorldData world, LevelSelectData selectData, UILevelSelectPanel panel, AUILevelSelectButton prevButton )
    {
        base.Initialize();
    }

    /// <summary>Template method to mark this button as being first in its world</summary>
    public virtual void SetIsFirstInWorld(){}
    /// <summary>Template method to mark this button as being last in its world</summary>
    public virtual void SetIsLastInWorld() {}
    /// <summary>Template method to mark this button as complete</summary>
    public virtual void SetCompleteState() {}

    /// <summary>
    /// Template method to refresh the visual state of this button
    /// </summary>
    public virtual void RefreshTransform() {}

    /// <summary>Template method to apply an offset to this button</summary>
    public virtual void SetOffset( Vector2Int vec ) {}


    /// <summary>Template method to simulate a mouse click on a virtual button</summary>
    public virtual void VirtualButtonClick() {}

    /// <summary>Template method to setup this button data from a certain level</summary>
    public virtual void SetValues( LevelData level, Vector2 pos, AUILevelSelectButton prevButton = null, bool bonus = false )
    {
    }

    #endregion


    #region Helpers

    /// <summary>
    /// SetupAnimation reads this curve's last key, so the curve needs at least one key before that
    /// call.
    /// </summary>
    [Header( "Wrong Input Animation Data" )]
    [SerializeField]
    protected AnimationCurve m_ColorSwapAnimationCurve;
    protected bool m_AnimateWrongInput;
    protected Color m_DefaultAnimatedColor;
    [SerializeField]
    protected Color m_ErrorAnimatedColor;
    protected float m_Timer;

    /// <summary>
    /// Arms the wrong-input animation by raising the flag, resetting the timer and taking the
    /// duration from the curve's last key; e.g. a curve whose last key sits at 0.4 s gives
    /// m_TimeStamp 0.4, whatever its earlier keys are.
    /// </summary>
    protected void SetupAnimation()
    {

        m_AnimateWrongInput = true;

        m_Timer = 0;
        m_TimeStamp = m_ColorSwapAnimationCurve.keys[ m_ColorSwapAnimationCurve.keys.Length-1 ].time;

    }

    #endregion
}
