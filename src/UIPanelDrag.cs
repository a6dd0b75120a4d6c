/*
 * Moves a panel sideways as the pointer drags it, ignoring multi-touch gestures. Pointer positions
 * are divided by the canvas scale factor so that screen pixels become canvas units before the
 * difference is added to the anchored position. The begin and end handlers switch the level-select
 * panel's drag mode on and off around the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPanelDrag : LanreTec.AUIPanel, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    //--- NonReorderable Fields ---//

    [SerializeField] private RectTransform m_Panel;
    [SerializeField] private Canvas m_Canvas;

    //--- Reorderable Fields ---//

    private Vector2 m_LastMousePos;
    [SerializeField] private UILevelSelectPanel m_SelectPanel;

    //--- Interface Triggers ---//

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stored in canvas units so OnDrag can subtract it from the next position directly.
        m_LastMousePos = eventData.position / m_Canvas.scaleFactor;

        if (Input.touchCount > 1) return;

        m_SelectPanel.SetDragActive(true);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1) return;

        Vector2 mousePos = eventData.position / m_Canvas.scaleFactor;

        Vector2 diff = mousePos - m_LastMousePos;

        Vector2 newPos = m_Panel.anchoredPosition + diff;
        // Y is pinned to 0, so the panel only ever slides horizontally.
        m_Panel.anchoredPosition = new Vector2(newPos.x, 0);

        // Saving the position makes each call move the panel by the change since the last event,
        // not since the drag began.
        m_LastMousePos = mousePos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_SelectPanel.SetDragActive(false);
    }
}
