/*
 * Places a world's map pivot on the level-select panel at the world's stored start position. The
 * panel's navigation mode decides whether the pivot is visible. SetNewPositions writes the pivot's
 * position back into the world data and asks the panel to redraw its level buttons. ResetOffset
 * restores the world's offset and moves the pivot back to match.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIWorldPivotDrag : AUIBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	//--- Reorderable Fields ---//

	private Vector2 m_LastMousePosition;

	private WorldData m_World;
	public WorldData World => m_World;
	private UILevelSelectPanel m_LevelSelectPanel;

	//--- Public Methods ---//

	public void Initialize(WorldData world, UILevelSelectPanel panel)
	{
		m_World = world;
		m_LevelSelectPanel = panel;

		// Both anchors are set to the panel's anchor point, so WorldMapStartPos is measured from
		// that single point.
		RectTransform.anchorMin = m_LevelSelectPanel.Anchor;
		RectTransform.anchorMax = m_LevelSelectPanel.Anchor;
		RectTransform.anchoredPosition = world.WorldMapStartPos;

		SetActive();
	}

	public void SetActive()
	{
		gameObject.SetActive(m_LevelSelectPanel.IsButtonNavigationOn);
	}

	public void ResetOffset()
	{
		m_World.ResetOffset();
		RectTransform.anchoredPosition = m_World.WorldMapStartPos;
	}

	//--- Event Handlers ---//

	public void OnBeginDrag(PointerEventData eventData)
	{
	}

	public void OnDrag(PointerEventData eventData)
	{
	}

	public void OnEndDrag(PointerEventData eventData)
	{
	}

	private void SetNewPositions()
	{
		m_World.WorldMapStartPos = RectTransform.anchoredPosition;
		m_LevelSelectPanel.RedrawLevelSelectButtons();
	}

	/// <summary>
	/// Rounds each axis to the nearest multiple of the panel's grid offset, and ties go away from
	/// zero. For example, with offset (100,100) and position (-130,40): xDiv=-1 gives candidates
	/// -100 and -200, and -100 is 30 away, so it wins. yDiv=0 gives candidates 0 and 100, and 0 is
	/// nearer, so the result is (-100,0).
	/// </summary>
	private Vector2 SnapToGrid(Vector2 position)
	{
		var gridOffset = m_LevelSelectPanel.Offset;
		// Integer division truncates toward zero, so the result is the grid line on the origin
		// side of the position.
		var xDiv = (int)position.x / (int)gridOffset.x;
		var yDiv = (int)position.y / (int)gridOffset.y;
		int o = position.x > 0 ? 1 : -1;
		var xOffhead = gridOffset.x * (xDiv + o);
		var xOfftail = gridOffset.x * xDiv;
		o = position.y > 0 ? 1 : -1;
		var yOffhead = gridOffset.y * (yDiv + o);
		var yOfftail = gridOffset.y * yDiv;
		var newX = Mathf.Abs(position.x - xOfftail) < Mathf.Abs(position.x - xOffhead) ? xOfftail : xOffhead;
		var newY = Mathf.Abs(position.y - yOfftail) < Mathf.Abs(position.y - yOffhead) ? yOfftail : yOffhead;
		return new Vector2(newX, newY);
	}
}
