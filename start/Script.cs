// The input script: each command sets the input state the stand-ins read (legacy Input, Rewired,
// the EventSystem) or runs frames. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Start
{
    /// <summary>
    /// Runs one script line at a time; the only state kept between lines is the list of one-frame
    /// presses and whether touch is the active pointer source.
    /// </summary>
    public class Script
    {
        /// <summary>
        /// Numbers are parsed with the invariant culture, so "0.5" reads the same whatever the
        /// machine's locale is.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // Actions pressed this frame, released after the next frame.
        private readonly List<int> m_Pressed = new List<int>();
        /// <summary>
        /// Set by the device command; while true, pointer moves and button 0 also drive finger 0
        /// through StubInputs.
        /// </summary>
        private bool m_Touch;

        public void Run(string line)
        {
            string text = line.Trim();
            // Blank lines and lines starting with # are skipped, which also keeps parts[0] below
            // from indexing an empty array.
            if (text.Length == 0 || text.StartsWith("#"))
            {
                return;
            }

            // A null separator splits on any whitespace, and RemoveEmptyEntries folds runs of
            // spaces, so "press   3" gives ["press", "3"].
            string[] parts = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts[0].ToLowerInvariant();
            // Everything after the command word, so object names with spaces survive: "click
            // Canvas/Play Button" gives "Canvas/Play Button".
            string rest = text.Substring(parts[0].Length).Trim();

            switch (cmd)
            {
                case "frames":
                    Frames(Int(parts, 1));
                    break;
                case "press":
                    // The action is held, queued for release, then one frame runs; Frames releases
                    // it right after that frame, so it is down for exactly one frame.
                    Rewired.StubInput.Press(Action(parts, 1));
                    m_Pressed.Add(Action(parts, 1));
                    Frames(1);
                    break;
                case "hold":
                    // Unlike press, no frame runs here and the action stays down until a release
                    // command.
                    Rewired.StubInput.Press(Action(parts, 1));
                    break;
                case "release":
                    Rewired.StubInput.Release(Action(parts, 1));
                    break;
                case "axis":
                    Rewired.StubInput.SetAxis(Action(parts, 1), Float(parts, 2));
                    break;
                case "device":
                    Device(Arg(parts, 1));
                    break;
                case "mouse":
                    StubInputs.SetMousePosition(new Vector2(Float(parts, 1), Float(parts, 2)), m_Touch);
                    break;
                case "mousedown":
                    StubInputs.SetMouseButton(Int(parts, 1), true, m_Touch);
                    break;
                case "mouseup":
                    StubInputs.SetMouseButton(Int(parts, 1), false, m_Touch);
                    break;
                case "scroll":
                    // Only the vertical scroll component is set; x is always 0.
                    Host.Input.mouseScrollDelta = new Vector2(0f, Float(parts, 1));
                    break;
                case "key":
                    // Enum.Parse ignores case, so "space" matches KeyCode.Space, and an unknown
                    // name throws; any second word other than "down" releases the key.
                    Host.Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(parts, 1), true), Arg(parts, 2).ToLowerInvariant() == "down");
                    break;
                case "mouseat":
                    // The two numbers are world x and z on the ground plane y = 0.
                    MouseAtWorld(new Vector3(Float(parts, 1), 0f, Float(parts, 2)));
                    break;
                case "mousetile":
                    // Grid (x, y) sits at world (x, 0, -y), as ATile.GetWorldPosition places it.
                    MouseAtWorld(new Vector3(Float(parts, 1), 0f, -Float(parts, 2)));
                    break;
                case "click":
                    StubEvents.PointerClick(UI(rest));
                    break;
                case "pointerdown":
                    StubEvents.PointerDown(UI(rest));
                    break;
                case "pointerup":
                    StubEvents.PointerUp(UI(rest));
                    break;
                case "hover":
                    StubEvents.PointerEnter(UI(rest));
                    break;
                case "unhover":
                    StubEvents.PointerExit(UI(rest));
                    break;
                case "drag":
                    // The target is parts[1] rather than rest, so its name must be a single word,
                    // and a missing target throws IndexOutOfRangeException instead of the usual
                    // missing-argument error.
                    StubInputs.Drag(UI(parts[1]), new Vector2(Float(parts, 2), Float(parts, 3)));
                    break;
                case "submit":
                    StubEvents.Submit(UI(rest));
                    break;
                case "dump":
                    Console.Out.Write(Host.DumpScene());
                    break;
                case "log":
                    Console.Out.WriteLine(rest);
                    break;
                default:
                    // Any other word throws, naming the lowercased command.
                    throw new ArgumentException("unknown command " + cmd);
            }
        }

        // ------------------------------------------------------------------
        private void Frames(int n)
        {
            // The loop stops early once Host.QuitRequested is set, so fewer than n frames may run;
            // zero or a negative n runs none.
            for (int i = 0; i < n && !Host.QuitRequested; i++)
            {
                Host.RunFrame();

                // A pressed action is down for one frame only.
                if (m_Pressed.Count > 0)
                {
                    foreach (int action in m_Pressed)
                    {
                        Rewired.StubInput.Release(action);
                    }
                    m_Pressed.Clear();
                }
            }
        }

        /// <summary>
        /// Names match case-insensitively; touch maps to ControllerType.Custom, which SetController
        /// also uses to turn on touchSupported.
        /// </summary>
        private void Device(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "mouse":
                    m_Touch = false;
                    StubInputs.SetController(Rewired.ControllerType.Mouse);
                    break;
                case "keyboard":
                    m_Touch = false;
                    StubInputs.SetController(Rewired.ControllerType.Keyboard);
                    break;
                case "gamepad":
                    m_Touch = false;
                    StubInputs.SetController(Rewired.ControllerType.Joystick);
                    break;
                case "touch":
                    m_Touch = true;
                    StubInputs.SetController(Rewired.ControllerType.Custom);
                    break;
                default:
                    throw new ArgumentException("device must be mouse, keyboard, gamepad or touch");
            }
        }

        private void MouseAtWorld(Vector3 world)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                // Camera.main is null when no enabled camera is tagged MainCamera, so world
                // positions cannot be projected.
                throw new InvalidOperationException("no main camera");
            }
            // WorldToScreenPoint returns pixel x and y plus a depth in z, and the depth is
            // dropped.
            Vector3 screen = camera.WorldToScreenPoint(world);
            StubInputs.SetMousePosition(new Vector2(screen.x, screen.y), m_Touch);
        }

        /// <summary>
        /// Looks the object up through Host.Find and throws, naming it, when nothing is found.
        /// </summary>
        private static GameObject UI(string nameOrPath)
        {
            GameObject go = Host.Find(nameOrPath);
            if (go == null)
            {
                throw new ArgumentException("no object " + nameOrPath);
            }
            return go;
        }

        // ------------------------------------------------------------------
        private static int Action(string[] parts, int i)
        {
            string name = Arg(parts, i);
            // A number is used directly as the action id, so "press 3" needs no lookup.
            if (int.TryParse(name, NumberStyles.Integer, Inv, out int id))
            {
                return id;
            }
            // Otherwise the name is matched case-insensitively against the public static fields of
            // RewiredConsts.Action, whose value is unboxed as an int.
            FieldInfo fi = typeof(RewiredConsts.Action).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (fi == null)
            {
                throw new ArgumentException("unknown action " + name);
            }
            return (int)fi.GetValue(null);
        }

        private static string Arg(string[] parts, int i)
        {
            // For example, "frames" with no count reports "missing argument 1".
            if (i >= parts.Length)
            {
                throw new ArgumentException("missing argument " + i);
            }
            return parts[i];
        }

        private static int Int(string[] parts, int i)
        {
            // NumberStyles.Integer allows a sign and surrounding spaces but no decimal point, so
            // "frames 2.5" throws FormatException.
            return int.Parse(Arg(parts, i), NumberStyles.Integer, Inv);
        }

        private static float Float(string[] parts, int i)
        {
            // NumberStyles.Float allows a decimal point and an exponent, but not thousands
            // separators.
            return float.Parse(Arg(parts, i), NumberStyles.Float, Inv);
        }
    }
}

namespace Start
{
    /// <summary>The script's side of the input stand-ins (legacy Input, Rewired, EventSystem).</summary>
    internal static class StubInputs
    {
        /// <summary>
        /// The step count passed to StubEvents.Drag for every drag.
        /// </summary>
        private const int DRAG_STEPS = 5;

        public static void SetController(Rewired.ControllerType type)
        {
            Rewired.StubInput.SetActiveController(type);
            // touchSupported is true only when the touch device is chosen.
            Host.Input.touchSupported = type == Rewired.ControllerType.Custom;
        }

        /// <summary>Moves the pointer; with touch as the source a held finger follows it.</summary>
        public static void SetMousePosition(Vector2 position, bool touch)
        {
            Host.Input.mousePosition = new Vector3(position.x, position.y, 0f);
            // The finger follows the pointer only while button 0 is held, so moving with nothing
            // pressed creates no touch.
            if (touch && Host.Input.GetMouseButton(0))
            {
                Host.Input.SetTouch(0, position);
            }
        }

        /// <summary>Presses or releases a mouse button; with touch as the source button 0 is finger 0 (Unity also simulates the mouse from it).</summary>
        public static void SetMouseButton(int button, bool held, bool touch)
        {
            Host.Input.SetMouseButton(button, held);
            // Only button 0 maps to finger 0, and the touch starts at the current pointer
            // position, so a script should move the pointer before mousedown.
            if (touch && button == 0)
            {
                if (held)
                {
                    Vector3 p = Host.Input.mousePosition;
                    Host.Input.SetTouch(0, new Vector2(p.x, p.y));
                }
                else
                {
                    Host.Input.ReleaseTouch(0);
                }
            }
        }

        public static void Drag(GameObject target, Vector2 delta)
        {
            Vector3 p = Host.Input.mousePosition;
            Vector2 from = new Vector2(p.x, p.y);
            StubEvents.Drag(target, from, from + delta, DRAG_STEPS);
            // The pointer is left at the drag's end point: starting at (100, 200) with a delta of
            // (50, -20), it ends at (150, 180).
            Host.Input.mousePosition = new Vector3(from.x + delta.x, from.y + delta.y, 0f);
        }
    }
}
