/*
 * Initializes the watermark canvas, when one is assigned, as part of the menu's bottom-right panel
 * initialization.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class UIMenuBottomRightPanel : AUIPanel
{
    [SerializeField]
    private WatermarkCanvas m_WatermarkCanvas = null;
    
    [SerializeField]
    private Image m_3839_CNRating = null;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        
        if (m_WatermarkCanvas != null)
        {
            this.m_WatermarkCanvas.Initialize();
        }
    }

}
