// Stands in for Unity UI's scroll view pieces: ScrollRect (keeps its content within the viewport
// and reports its normalized position through onValueChanged when the content moves or resizes,
// computed as Unity does from the content and viewport rects), VerticalLayoutGroup (stacks the
// active children from the top by their heights) and ContentSizeFitter (gives its rect the height
// its layout group needs). There is no dragging or inertia, and elastic movement snaps back at once
// as clamped movement does: whatever moves the content moves it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private bool m_HasPrev;
        private Vector2 m_PrevPosition;
        private Vector2 m_PrevSize;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition => new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1));

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            // As Unity's EnsureLayoutHasRebuilt: the content is laid out before it is measured.
            m_Content.GetComponent<VerticalLayoutGroup>()?.SetLayout();
            m_Content.GetComponent<ContentSizeFitter>()?.SetLayout();
            m_Content.anchoredPosition += new Vector2(CalculateOffset(0), CalculateOffset(1));
            Vector2 position = m_Content.anchoredPosition;
            Vector2 size = m_Content.rect.size;
            if (!m_HasPrev || position != m_PrevPosition || size != m_PrevSize)
            {
                m_HasPrev = true;
                m_PrevPosition = position;
                m_PrevSize = size;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        // As Unity: (view min - content min) / (content size - view size), in the view's space.
        private float GetNormalizedPosition(int axis)
        {
            GetBounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        // As Unity's clamped movement: the move that brings the content's edge back to the view's.
        private float CalculateOffset(int axis)
        {
            GetBounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float maxOffset = (viewMin + viewSize) - (contentMin + contentSize);
            float minOffset = viewMin - contentMin;
            if (maxOffset > 0.001f)
            {
                return maxOffset;
            }
            if (minOffset < -0.001f)
            {
                return minOffset;
            }
            return 0f;
        }

        // The view's and the content's extent along axis in the view's space; content smaller than
        // the view counts as the view's size, grown around its pivot (as Unity's AdjustBounds).
        private void GetBounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Rect view = ViewRect.rect;
            Rect content = m_Content.rect;
            Vector3 offset = ViewRect.InverseTransformPoint(m_Content.position);
            viewMin = axis == 0 ? view.x : view.y;
            viewSize = axis == 0 ? view.width : view.height;
            contentMin = axis == 0 ? offset.x + content.x : offset.y + content.y;
            contentSize = axis == 0 ? content.width : content.height;
            if (contentSize < viewSize)
            {
                contentMin -= (viewSize - contentSize) * (axis == 0 ? m_Content.pivot.x : m_Content.pivot.y);
                contentSize = viewSize;
            }
        }
    }

    public class VerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] private float m_Spacing;

        /// <summary>The height of the stacked active children and the spacing between them.</summary>
        public float preferredHeight { get; private set; }

        protected virtual void LateUpdate()
        {
            SetLayout();
        }

        internal void SetLayout()
        {
            RectTransform rt = (RectTransform)transform;
            Rect own = rt.rect;
            float top = own.y + own.height;
            float y = 0f;
            int count = 0;
            for (int i = 0; i < rt.childCount; i++)
            {
                if (!(rt.GetChild(i) is RectTransform child) || !child.gameObject.activeSelf)
                {
                    continue;
                }
                if (count > 0)
                {
                    y += m_Spacing;
                }
                // Anchored to the top, each child's top sits y below the group's top.
                Rect r = child.rect;
                child.anchorMin = new Vector2(child.anchorMin.x, 1f);
                child.anchorMax = new Vector2(child.anchorMax.x, 1f);
                child.localPosition = new Vector3(child.localPosition.x, top - y - (r.y + r.height), child.localPosition.z);
                y += r.height;
                count++;
            }
            preferredHeight = y;
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            PreferredSize = 2
        }

        [SerializeField] private FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        protected virtual void LateUpdate()
        {
            SetLayout();
        }

        internal void SetLayout()
        {
            VerticalLayoutGroup group = GetComponent<VerticalLayoutGroup>();
            if (m_VerticalFit == FitMode.Unconstrained || group == null)
            {
                return;
            }
            RectTransform rt = (RectTransform)transform;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, group.preferredHeight);
        }
    }
}
