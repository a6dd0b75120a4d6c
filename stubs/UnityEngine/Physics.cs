// Stands in for Unity's engine API: Physics.Raycast against the colliders of live, active objects
// (BoxCollider as an oriented box from its Transform), Collider, RaycastHit, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has Collide; here UseGlobal always lets triggers be hit, which matches Unity only
    /// while Physics.queriesHitTriggers is true, its default.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
    }

    // ------------------------------------------------------------------------------------------------

    public struct LayerMask
    {
        /// <summary>
        /// This struct holds no mask value and has neither GetMask nor LayerToName, both of which
        /// Unity's LayerMask provides.
        /// </summary>
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };

        // The project's own layer names are not known here: each new name gets the next free user layer (8..31).
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Layers)
            {
                if (s_Layers.TryGetValue(layerName, out int layer)) return layer;
                // Unity returns -1 for a name that is not among the project's layers; here new
                // names take 8, then 9 and so on, and the 25th new name gets -1.
                int next = 8;
                foreach (int used in s_Layers.Values) if (used >= next) next = used + 1;
                if (next > 31) return -1;
                s_Layers[layerName] = next;
                return next;
            }
        }
    }

    // ------------------------------------------------------------------------------------------------

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // ------------------------------------------------------------------------------------------------

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // Distance along the (normalized) ray to the first entry point, or false.
        internal virtual bool IntersectRay(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            // A collider type that doesn't override this is never hit, while Unity raycasts also
            // hit sphere, capsule and mesh colliders.
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        internal override bool IntersectRay(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            Matrix4x4 toLocal = toWorld.inverse;
            Vector3 localOrigin = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 localDirection = toLocal.MultiplyVector(ray.direction);
            Vector3 half = m_Size * 0.5f;
            if (!Physics.RayBox(localOrigin, localDirection, m_Center - half, m_Center + half, out float tEnter, out float tExit, out int axis, out float sign)) return false;
            // A ray starting inside the box does not hit it (as in Unity).
            if (tEnter < 0f || tExit < tEnter) return false;
            // localDirection is the world unit direction mapped to local space, so t is a world distance.
            distance = tEnter;
            if (distance > maxDistance) return false;
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = sign;
            normal = toLocal.transpose.MultiplyVector(localNormal).normalized;
            return true;
        }
    }

    // ------------------------------------------------------------------------------------------------

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        // Nearest hit among enabled colliders on active objects whose layer is in layerMask.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            if (direction.sqrMagnitude < Mathf.Epsilon) return false;
            Ray ray = new Ray(origin, direction);
            bool found = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                if (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                if (!collider.IntersectRay(ray, maxDistance, out float distance, out Vector3 normal)) continue;
                if (found && distance >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance), normal = normal };
                found = true;
            }
            return found;
        }

        // Slab test; axis/sign name the face entered first.
        internal static bool RayBox(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, out float tEnter, out float tExit, out int axis, out float sign)
        {
            tEnter = float.NegativeInfinity;
            tExit = float.PositiveInfinity;
            axis = 0;
            sign = -1f;
            for (int i = 0; i < 3; i++)
            {
                float o = origin[i], d = direction[i];
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < min[i] || o > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o) / d;
                float t2 = (max[i] - o) / d;
                float s = -1f;
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                    s = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    axis = i;
                    sign = s;
                }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            return tExit >= 0f;
        }

        // Axis-aligned world box around a local box under a matrix.
        internal static Bounds TransformBounds(Matrix4x4 m, Bounds local)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            Vector3 ext = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }
}
