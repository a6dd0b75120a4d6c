// Stands in for Unity UI's CanvasScaler: works out its Canvas's scaleFactor from the screen size
// as Unity does (constant pixel size, or scale with screen size matching width or height).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Unity's ScaleMode also has ConstantPhysicalSize, which this stub lacks.
        /// </summary>
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }

        protected virtual void OnEnable()
        {
            Handle();
        }

        protected virtual void Update()
        {
            Handle();
        }

        /// <summary>
        /// Unity sets the factor only on a root canvas and resets it to 1 when the scaler is
        /// disabled; this stub writes to any Canvas on the object and never resets it.
        /// </summary>
        private void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                return;
            }
            canvas.scaleFactor = m_UiScaleMode == ScaleMode.ScaleWithScreenSize ? ScreenSizeScale() : m_ScaleFactor;
        }

        private float ScreenSizeScale()
        {
            float width = Screen.width;
            float height = Screen.height;
            if (m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f || width <= 0f || height <= 0f)
            {
                return 1f;
            }
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand:
                    return System.Math.Min(width / m_ReferenceResolution.x, height / m_ReferenceResolution.y);
                case ScreenMatchMode.Shrink:
                    return System.Math.Max(width / m_ReferenceResolution.x, height / m_ReferenceResolution.y);
                default:
                    float logWidth = (float)System.Math.Log(width / m_ReferenceResolution.x, 2.0);
                    float logHeight = (float)System.Math.Log(height / m_ReferenceResolution.y, 2.0);
                    return (float)System.Math.Pow(2.0, logWidth + (logHeight - logWidth) * m_MatchWidthOrHeight);
            }
        }
    }
}
