/*
 * Exposes the bottom-left panel's semaphore button, place/destroy toggle and remove-mode rect
 * through read-only properties, and initializes both buttons with false when the panel itself
 * initializes.
 */
using LanreTec;
using UnityEngine;

public class UIBottomLeftPanel : AUIPanel
{
    [SerializeField]
    private UIBuildTypeButton m_SemaphoreButton = null;

    [SerializeField]
    private UIPlaceModeToggle m_BuildModeToggle = null;

    [SerializeField]
    private RectTransform m_RemoveModeRT = null;

    public UIBuildTypeButton SemaphoreButton => this.m_SemaphoreButton;
    public UIPlaceModeToggle PlaceModeToggle => this.m_BuildModeToggle;
    public RectTransform RemoveModeRT => this.m_RemoveModeRT;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        this.m_SemaphoreButton.Initialize(false);
        this.m_BuildModeToggle.Initialize(false);
    }
}
