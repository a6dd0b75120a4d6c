// Stands in for Cinemachine 2: virtual cameras (priority, Follow, lens), the framing transposer
// body, and the brain that puts the main Camera where the live virtual camera is. Cuts only:
// the brain does not blend or damp, it copies the winning camera's pose and lens each LateUpdate.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;

        /// <summary>Whether the output camera is orthographic (as in Cinemachine, the brain leaves the camera's mode alone).</summary>
        public bool Orthographic;

        public static LensSettings Default
        {
            get
            {
                LensSettings lens = new LensSettings();
                lens.OrthographicSize = 10f;
                return lens;
            }
        }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        // Enabled virtual cameras in the order they were enabled (the latest wins a priority tie).
        private static readonly List<CinemachineVirtualCameraBase> s_Live = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;

        public abstract Transform Follow { get; set; }

        public abstract LensSettings Lens { get; }

        /// <summary>Moves the camera's transform onto its target (called by the brain).</summary>
        internal abstract void UpdateCameraState();

        protected virtual void OnEnable()
        {
            s_Live.Remove(this);
            s_Live.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Live.Remove(this);
        }

        /// <summary>The enabled, active-in-hierarchy camera with the highest priority (latest enabled on a tie).</summary>
        internal static CinemachineVirtualCameraBase FindLive()
        {
            CinemachineVirtualCameraBase best = null;
            s_Live.RemoveAll(c => c == null);
            foreach (CinemachineVirtualCameraBase vcam in s_Live)
            {
                if (!vcam.isActiveAndEnabled)
                {
                    continue;
                }
                if (best == null || vcam.m_Priority >= best.m_Priority)
                {
                    best = vcam;
                }
            }
            return best;
        }

        internal static void ResetRegistry()
        {
            s_Live.Clear();
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public Vector3 m_TrackedObjectOffset = Vector3.zero;
        public float m_XDamping = 1f;
        public float m_YDamping = 1f;
        public float m_ZDamping = 1f;
        public float m_CameraDistance = 10f;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_Follow;
        public LensSettings m_Lens = LensSettings.Default;

        public override Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
        public override LensSettings Lens => m_Lens;

        /// <summary>
        /// The body component of type T. A camera that was given none gets a framing transposer,
        /// the body the game's cameras use (Follow only moves a camera that has a body).
        /// </summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            CinemachineComponentBase body = Body;
            return body as T;
        }

        /// <summary>Replaces the camera's body with a new component of type T.</summary>
        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            CinemachineComponentBase old = GetComponent<CinemachineComponentBase>();
            if (old != null)
            {
                DestroyImmediate(old);
            }
            return gameObject.AddComponent<T>();
        }

        private CinemachineComponentBase Body
        {
            get
            {
                CinemachineComponentBase body = GetComponent<CinemachineComponentBase>();
                if (body == null)
                {
                    body = gameObject.AddComponent<CinemachineFramingTransposer>();
                }
                return body;
            }
        }

        internal override void UpdateCameraState()
        {
            CinemachineFramingTransposer transposer = Body as CinemachineFramingTransposer;
            if (m_Follow == null || transposer == null)
            {
                return;
            }
            // Target centred on screen, the camera backed off along its own forward axis.
            transform.position = m_Follow.position + transposer.m_TrackedObjectOffset - transform.forward * transposer.m_CameraDistance;
        }
    }

    [RequireComponent(typeof(Camera))]
    public class CinemachineBrain : MonoBehaviour
    {
        private Camera m_OutputCamera;

        public Camera OutputCamera
        {
            get
            {
                if (m_OutputCamera == null)
                {
                    m_OutputCamera = GetComponent<Camera>();
                }
                return m_OutputCamera;
            }
        }

        private void LateUpdate()
        {
            CinemachineVirtualCameraBase live = CinemachineVirtualCameraBase.FindLive();
            if (live == null)
            {
                return;
            }
            live.UpdateCameraState();
            transform.SetPositionAndRotation(live.transform.position, live.transform.rotation);
            Camera cam = OutputCamera;
            if (cam != null)
            {
                cam.orthographicSize = live.Lens.OrthographicSize;
            }
        }
    }
}

namespace Cinemachine.Utility
{
    public static class UnityVectorExtensions
    {
        public static bool IsNaN(this Vector3 v)
        {
            return float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z);
        }
    }
}
