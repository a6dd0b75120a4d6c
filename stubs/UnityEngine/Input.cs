// Stands in for Unity's legacy input (UnityEngine.Input, Touch, TouchPhase, KeyCode, Cursor,
// CursorLockMode). Nothing is read from a device: the start sets Input.State between frames and
// the frame loop turns it into this frame's values and down/up edges (Host.BeginFrameInput).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum CursorLockMode
    {
        None = 0
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }

    // ------------------------------------------------------------------
    // Held/down/up bookkeeping shared by Input and the Rewired stand-in. A press that is released
    // before any frame has seen it still lasts one frame, so a script can tap between two frames.
    internal sealed class ButtonStates<TKey>
    {
        private readonly HashSet<TKey> m_Held = new HashSet<TKey>();
        private readonly HashSet<TKey> m_Prev = new HashSet<TKey>();
        private readonly HashSet<TKey> m_Down = new HashSet<TKey>();
        private readonly HashSet<TKey> m_Up = new HashSet<TKey>();
        private readonly HashSet<TKey> m_Unseen = new HashSet<TKey>();
        private readonly HashSet<TKey> m_ReleaseLater = new HashSet<TKey>();

        public void Set(TKey key, bool held)
        {
            if (held)
            {
                if (m_Held.Add(key))
                {
                    m_Unseen.Add(key);
                }
                m_ReleaseLater.Remove(key);
            }
            else if (m_Unseen.Contains(key))
            {
                m_ReleaseLater.Add(key);
            }
            else
            {
                m_Held.Remove(key);
            }
        }

        /// <summary>The state the script has set (a deferred release still counts as held).</summary>
        public bool IsSet(TKey key)
        {
            return m_Held.Contains(key) && !m_ReleaseLater.Contains(key);
        }

        public void BeginFrame()
        {
            // Releases that waited for a frame to see their press apply now.
            foreach (TKey key in m_ReleaseLater)
            {
                if (!m_Unseen.Contains(key))
                {
                    m_Held.Remove(key);
                }
            }
            m_ReleaseLater.RemoveWhere(k => !m_Unseen.Contains(k));
            m_Unseen.Clear();

            m_Down.Clear();
            m_Up.Clear();
            foreach (TKey key in m_Held)
            {
                if (!m_Prev.Contains(key))
                {
                    m_Down.Add(key);
                }
            }
            foreach (TKey key in m_Prev)
            {
                if (!m_Held.Contains(key))
                {
                    m_Up.Add(key);
                }
            }
            m_Prev.Clear();
            m_Prev.UnionWith(m_Held);
        }

        public bool Get(TKey key) { return m_Prev.Contains(key); }
        public bool GetDown(TKey key) { return m_Down.Contains(key); }
        public bool GetUp(TKey key) { return m_Up.Contains(key); }
        public bool Any => m_Prev.Count > 0;

        public void Clear()
        {
            m_Held.Clear();
            m_Prev.Clear();
            m_Down.Clear();
            m_Up.Clear();
            m_Unseen.Clear();
            m_ReleaseLater.Clear();
        }
    }

    // ------------------------------------------------------------------
    /// <summary>
    /// What the start sets between frames: pointer position, buttons, keys, wheel and fingers.
    /// Touch phases and deltas are worked out by the frame loop from the finger positions.
    /// </summary>
    public sealed class InputState
    {
        internal readonly ButtonStates<int> m_Mouse = new ButtonStates<int>();
        internal readonly ButtonStates<KeyCode> m_Keys = new ButtonStates<KeyCode>();
        internal readonly SortedDictionary<int, Vector2> m_Fingers = new SortedDictionary<int, Vector2>();

        public Vector3 mousePosition;

        /// <summary>Wheel movement for the next frame only (cleared once a frame has read it).</summary>
        public Vector2 mouseScrollDelta;

        public bool touchSupported;

        public void SetMouseButton(int button, bool held) { m_Mouse.Set(button, held); }
        public bool GetMouseButton(int button) { return m_Mouse.IsSet(button); }
        public void SetKey(KeyCode key, bool held) { m_Keys.Set(key, held); }

        /// <summary>Puts a finger down at, or moves it to, a screen position.</summary>
        public void SetTouch(int fingerId, Vector2 position) { m_Fingers[fingerId] = position; }

        /// <summary>Lifts a finger; the next frame reports it once as Ended.</summary>
        public void ReleaseTouch(int fingerId) { m_Fingers.Remove(fingerId); }
    }

    public static class Input
    {
        private static InputState s_State = new InputState();
        private static Dictionary<int, Vector2> s_PrevFingers = new Dictionary<int, Vector2>();
        private static Touch[] s_Touches = new Touch[0];
        private static Vector3 s_MousePosition;
        private static Vector2 s_ScrollDelta;

        /// <summary>The state the start sets; read by the next frame.</summary>
        public static InputState State => s_State;

        // ------------------------------------------------------------------
        // Frame hooks (Host)

        internal static void BeginFrame()
        {
            s_State.m_Mouse.BeginFrame();
            s_State.m_Keys.BeginFrame();
            s_MousePosition = s_State.mousePosition;
            s_ScrollDelta = s_State.mouseScrollDelta;
            s_State.mouseScrollDelta = Vector2.zero;

            List<Touch> touches = new List<Touch>();
            Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();
            foreach (KeyValuePair<int, Vector2> finger in s_State.m_Fingers)
            {
                Touch touch = new Touch();
                touch.fingerId = finger.Key;
                touch.position = finger.Value;
                Vector2 prev;
                if (!s_PrevFingers.TryGetValue(finger.Key, out prev))
                {
                    touch.phase = TouchPhase.Began;
                    touch.deltaPosition = Vector2.zero;
                }
                else
                {
                    touch.deltaPosition = finger.Value - prev;
                    touch.phase = touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                }
                touches.Add(touch);
                fingers[finger.Key] = finger.Value;
            }
            foreach (KeyValuePair<int, Vector2> prev in s_PrevFingers)
            {
                if (!fingers.ContainsKey(prev.Key))
                {
                    Touch touch = new Touch();
                    touch.fingerId = prev.Key;
                    touch.position = prev.Value;
                    touch.phase = TouchPhase.Ended;
                    touches.Add(touch);
                }
            }
            s_PrevFingers = fingers;
            s_Touches = touches.ToArray();
        }

        internal static void Reset()
        {
            s_State = new InputState();
            s_PrevFingers = new Dictionary<int, Vector2>();
            s_Touches = new Touch[0];
            s_MousePosition = Vector3.zero;
            s_ScrollDelta = Vector2.zero;
        }

        // ------------------------------------------------------------------
        // Unity API

        public static Vector3 mousePosition => s_MousePosition;
        public static Vector2 mouseScrollDelta => s_ScrollDelta;
        public static bool touchSupported => s_State.touchSupported;

        public static bool GetMouseButton(int button) { return s_State.m_Mouse.Get(button); }
        public static bool GetMouseButtonDown(int button) { return s_State.m_Mouse.GetDown(button); }
        public static bool GetMouseButtonUp(int button) { return s_State.m_Mouse.GetUp(button); }

        public static bool GetKey(KeyCode key) { return s_State.m_Keys.Get(key); }
        public static bool GetKeyDown(KeyCode key) { return s_State.m_Keys.GetDown(key); }

        public static bool anyKey => s_State.m_Keys.Any || s_State.m_Mouse.Any;

        public static int touchCount => s_Touches.Length;

        public static Touch[] touches => (Touch[])s_Touches.Clone();

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }
    }

    // ------------------------------------------------------------------
    // The frame loop's input hooks (declared in Host.cs).
    public static partial class Host
    {
        /// <summary>The legacy Input state the start sets between frames.</summary>
        public static InputState Input => UnityEngine.Input.State;

        static partial void ResetInput()
        {
            UnityEngine.Input.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Rewired.StubInput.Reset();
            UnityEngine.EventSystems.StubEvents.Reset();
            Cinemachine.CinemachineVirtualCameraBase.ResetRegistry();
            ClockStone.AudioController.ResetStatics();
            MoreMountains.NiceVibrations.MMVibrationManager.Reset();
            AchievementService.Reset();
        }

        static partial void BeginFrameInput()
        {
            UnityEngine.Input.BeginFrame();
            Rewired.StubInput.BeginFrame();
        }
    }

    public enum KeyCode
    {
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306
    }
}
