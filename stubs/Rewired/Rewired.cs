// Stands in for the Rewired input plug-in: ReInput, Player (buttons and axes by action id; map
// enabling is taken and changes nothing), ControllerType and the Rewired.Dev attribute on the
// generated RewiredConsts. No device is read: the start drives it through Rewired.StubInput,
// edges are computed per frame.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public static class ReInput
    {
        private static readonly PlayerHelper s_Players = new PlayerHelper();
        private static readonly ControllerHelper s_Controllers = new ControllerHelper();

        public static PlayerHelper players => s_Players;
        public static ControllerHelper controllers => s_Controllers;

        // ------------------------------------------------------------------
        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> m_Players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!m_Players.TryGetValue(playerId, out player))
                {
                    player = new Player();
                    m_Players[playerId] = player;
                }
                return player;
            }

            internal void Clear()
            {
                m_Players.Clear();
            }
        }

        // ------------------------------------------------------------------
        public sealed class ControllerHelper
        {
            public ControllerType GetLastActiveControllerType()
            {
                return StubInput.ActiveController;
            }
        }
    }

    public class Player
    {
        private readonly ControllerHelper m_Controllers;

        internal Player()
        {
            m_Controllers = new ControllerHelper();
        }

        public ControllerHelper controllers => m_Controllers;

        public bool GetButton(int actionId) { return StubInput.GetButton(actionId); }
        public bool GetButtonDown(int actionId) { return StubInput.GetButtonDown(actionId); }
        public bool GetButtonUp(int actionId) { return StubInput.GetButtonUp(actionId); }
        public float GetAxis(int actionId) { return StubInput.GetAxis(actionId); }
        public float GetAxisRaw(int actionId) { return StubInput.GetAxis(actionId); }

        // ------------------------------------------------------------------
        public sealed class ControllerHelper
        {
            private readonly MapHelper m_Maps = new MapHelper();

            public MapHelper maps => m_Maps;

            public sealed class MapHelper
            {
                /// <summary>The input layout (which actions a category holds) is not here: no action is silenced.</summary>
                public void SetMapsEnabled(bool state, int categoryId)
                {
                }
            }
        }
    }

    /// <summary>
    /// The start's side of the Rewired stand-in (player 0's actions). Button down/up edges last
    /// one frame. An action reads as pressed while its button is held or its axis is not zero.
    /// </summary>
    public static class StubInput
    {
        private static readonly UnityEngine.ButtonStates<int> s_Buttons = new UnityEngine.ButtonStates<int>();
        private static readonly Dictionary<int, float> s_Axes = new Dictionary<int, float>();

        public static ControllerType ActiveController { get; private set; } = ControllerType.Mouse;

        public static void Press(int actionId) { s_Buttons.Set(actionId, true); }
        public static void Release(int actionId) { s_Buttons.Set(actionId, false); }
        public static void SetAxis(int actionId, float value) { s_Axes[actionId] = value; }
        public static void SetActiveController(ControllerType type) { ActiveController = type; }

        /// <summary>Called by the frame loop before Update: turns the set state into this frame's edges.</summary>
        public static void BeginFrame()
        {
            // Axis actions count as buttons while non-zero.
            foreach (KeyValuePair<int, float> axis in s_Axes)
            {
                s_Buttons.Set(AxisKey(axis.Key), axis.Value != 0f);
            }
            s_Buttons.BeginFrame();
        }

        public static void Reset()
        {
            s_Buttons.Clear();
            s_Axes.Clear();
            ActiveController = ControllerType.Mouse;
            ReInput.players.Clear();
        }

        // ------------------------------------------------------------------
        // Axis-driven presses are tracked under a separate key so they do not mix with Press/Release.
        private static int AxisKey(int actionId) { return ~actionId; }

        internal static bool GetButton(int actionId)
        {
            return s_Buttons.Get(actionId) || s_Buttons.Get(AxisKey(actionId));
        }

        internal static bool GetButtonDown(int actionId)
        {
            bool wasHeld = (s_Buttons.Get(actionId) && !s_Buttons.GetDown(actionId)) || (s_Buttons.Get(AxisKey(actionId)) && !s_Buttons.GetDown(AxisKey(actionId)));
            return !wasHeld && (s_Buttons.GetDown(actionId) || s_Buttons.GetDown(AxisKey(actionId)));
        }

        internal static bool GetButtonUp(int actionId)
        {
            return !GetButton(actionId) && (s_Buttons.GetUp(actionId) || s_Buttons.GetUp(AxisKey(actionId)));
        }

        internal static float GetAxis(int actionId)
        {
            float value;
            if (s_Axes.TryGetValue(actionId, out value) && value != 0f)
            {
                return value;
            }
            return s_Buttons.Get(actionId) ? 1f : 0f;
        }
    }
}

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionIdFieldInfo : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }
}
