/*
 * Displays the execution speed as a row of arrows, one per entry in
 * TimeManager.FIXED_TIMESCALE_LEVELS, cloned from a template during initialization.
 * UpdateExecutionSpeed lights arrows up to the given index and enables the decrease and increase
 * buttons only while a lower or higher level exists.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class UIExeSpeedPanel : AUIPanel
{
    private Color m_ActiveArrowColor = Color.white;
    
    [SerializeField]
    private Color m_InactiveArrowColor = Color.blue;

    [SerializeField]
    private UIButton m_DecreaseButton = null;

    [SerializeField]
    private UIButton m_IncreaseButton = null;

    [SerializeField]
    private Transform m_ArrowDir = null;

    [SerializeField]
    private GameObject m_ArrowTemplate = null;

    private List<Image> m_ArrowImages = new List<Image>();

    public UIButton DecreaseButton => this.m_DecreaseButton;
    public UIButton IncreaseButton => this.m_IncreaseButton;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        this.m_DecreaseButton.Initialize(true);
        this.m_IncreaseButton.Initialize(true);
        this.InstantiateArrows(TimeManager.FIXED_TIMESCALE_LEVELS.Length);
    }

    private void InstantiateArrows(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Clones are parented under m_ArrowDir and start inactive-colored; the template itself
            // is hidden afterwards.
            var arrow = Instantiate(m_ArrowTemplate, m_ArrowDir).GetComponent<Image>();
            arrow.color = m_InactiveArrowColor;
            this.m_ArrowImages.Add(arrow);
        }
        this.m_ArrowTemplate.gameObject.SetActive(false);
    }

    public void UpdateExecutionSpeed(int currSpeed)
    {
        for (int i = 0; i < this.m_ArrowImages.Count; i++)
        {
            // The index is inclusive: with 4 levels and currSpeed 1, arrows 0 and 1 are lit.
            this.m_ArrowImages[i].color = (i <= currSpeed) 
                ? this.m_ActiveArrowColor : this.m_InactiveArrowColor;
        }
        
        // Update buttons
        this.m_DecreaseButton.SetInteractable(currSpeed > 0);
        // With 4 arrows, increase turns off at speed 3 and decrease at speed 0.
        this.m_IncreaseButton.SetInteractable(currSpeed < this.m_ArrowImages.Count - 1);
    }
}
