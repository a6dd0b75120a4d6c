/*
 * Lets the player drag the story postcard sideways and then eases it back. OnDrag maps the
 * pointer's horizontal screen position through m_DragSensitivity to an offset from m_StartPos.
 * OnEndDrag raises OnBorderDrag when the card sits at either end value of that curve and arms the
 * return. Update then moves the card back to m_StartPos.x along m_CenteringAnimationCurve over one
 * second.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPostcardHandler : AUIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[SerializeField]
	private AnimationCurve m_DragSensitivity;

	[SerializeField]
	private AnimationCurve m_CenteringAnimationCurve;

	private float m_CenteringTimeStamp = 1f;

	private float m_CenteringTimer;

	private bool m_IsOutOfCenter;

	private float m_StartX;

	private float m_TargetX;

	private float m_TempX;

	private Vector2 m_StartPos;

	private StoryManager m_StoryMgr;
	private StoryManager StoryMgr
    {
        get
        {
            if (m_StoryMgr == null)
            {
                m_StoryMgr = AppManager.Instance.Story;
            }
            return m_StoryMgr;
        }
    }

	public readonly AEvent<int> OnBorderDrag = new AEvent<int>();

	public void OnBeginDrag(PointerEventData eventData)
	{
	}

	public void OnDrag(PointerEventData eventData)
	{
        if (StoryMgr.IsStoryInteractable)
        {
            // The ratio runs from -1 at the left edge to 1 at the right: on a 1000-pixel-wide
            // screen, x = 750 gives (750 - 500) / 500 = 0.5. The halves use integer division.
            float dragRatio = (eventData.position.x - Screen.width / 2) / (Screen.width / 2);
            float posX = m_StartPos.x + m_DragSensitivity.Evaluate(dragRatio);
            base.RectTransform.anchoredPosition = new Vector2(posX, m_StartPos.y);
        }
	}

	public void OnEndDrag(PointerEventData eventData)
	{
        if (StoryMgr.IsStoryInteractable)
        {
            // This is exact float equality with a key value. The first key reports 1 and the last
            // key reports -1.
            if (base.RectTransform.anchoredPosition.x == m_DragSensitivity.keys[0].value)
            {
                OnBorderDrag.Invoke(1);
            }
            else if (base.RectTransform.anchoredPosition.x == m_DragSensitivity.keys[m_DragSensitivity.length - 1].value)
            {
                OnBorderDrag.Invoke(-1);
            }
            if (base.RectTransform.anchoredPosition != m_StartPos)
            {
                m_StartX = base.RectTransform.anchoredPosition.x;
                m_TargetX = m_StartPos.x;
                m_IsOutOfCenter = true;
            }
        }
	}

	protected override void Update()
	{
		base.Update();
		if (m_IsOutOfCenter)
		{
			m_TempX = Mathf.Lerp(m_StartX, m_TargetX, m_CenteringAnimationCurve.Evaluate(m_CenteringTimer));
			base.RectTransform.anchoredPosition = new Vector2(m_TempX, 0f);
			// The frame that reaches the one-second mark still applies the curve before stopping
			// and resetting the timer.
			if (m_CenteringTimer >= m_CenteringTimeStamp)
			{
				m_CenteringTimer = 0f;
				m_IsOutOfCenter = false;
				return;
			}
			m_CenteringTimer += Time.deltaTime;
		}
	}
}
