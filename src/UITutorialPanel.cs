/*
 * A tutorial hint that shows while its conditions hold and pulses with the base fade; its content
 * does not move.
 */
public class UITutorialPanel : AUITutorialPanel
{
    protected override void HandleAnimationUpdate() { }
}
