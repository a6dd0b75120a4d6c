// Stands in for the input module that turns pointer input into UI events (Unity's
// StandaloneInputModule): the start names the UI object under the pointer and this delivers
// enter/exit, down/up/click, drag and submit in Unity's order, to the same handlers Unity picks.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class StubEvents
    {
        private static PointerEventData s_Pointer;
        private static GameObject s_Hovered;

        /// <summary>The UI object the pointer is over (set by PointerEnter, cleared by PointerExit).</summary>
        public static GameObject Hovered => s_Hovered;

        private static PointerEventData Pointer
        {
            get
            {
                // One event data object serves every button, whereas Unity's module keeps one per
                // mouse button, so a second button pressed while the first is held shares and
                // overwrites its press state.
                if (s_Pointer == null)
                {
                    s_Pointer = new PointerEventData(EventSystem.current);
                }
                return s_Pointer;
            }
        }

        internal static void Reset()
        {
            s_Pointer = null;
            s_Hovered = null;
        }

        // ------------------------------------------------------------------
        /// <summary>Moves the pointer onto target: exit to the old objects, enter to target and its parents not shared with them.</summary>
        public static void PointerEnter(GameObject target)
        {
            PointerEventData data = Pointer;
            data.position = Input.mousePosition;
            HandlePointerExitAndEnter(data, target);
            s_Hovered = target;
        }

        /// <summary>Moves the pointer off the UI: every hovered object gets an exit.</summary>
        public static void PointerExit(GameObject target)
        {
            // The target argument is not read.
            HandlePointerExitAndEnter(Pointer, null);
            s_Hovered = null;
        }

        /// <summary>Presses a pointer button over target (0 left, 1 right, 2 middle).</summary>
        public static void PointerDown(GameObject target, int button = 0)
        {
            PointerEventData data = NewPress(button);
            data.position = Input.mousePosition;
            Press(data, target);
        }

        /// <summary>Releases the pointer button over target; a click follows if it was pressed on the same handler.</summary>
        public static void PointerUp(GameObject target, int button = 0)
        {
            PointerEventData data = Pointer;
            if (data.pointerPress == null && data.pointerDrag == null && data.pointerClick == null)
            {
                data.button = (PointerEventData.InputButton)button;
            }
            data.position = Input.mousePosition;
            Release(data, target);
        }

        /// <summary>Down, up and click on target, as a press and release in place.</summary>
        public static void PointerClick(GameObject target, int button = 0)
        {
            PointerDown(target, button);
            PointerUp(target, button);
        }

        /// <summary>
        /// Presses on target at from, moves to to in steps moves (one frame runs after each move),
        /// then releases: begin/drag/end go to the drag handler as Unity sends them.
        /// </summary>
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps)
        {
            if (steps < 1)
            {
                steps = 1;
            }
            PointerEventData data = NewPress(0);
            data.position = from;
            Press(data, target);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 next = Vector2.Lerp(from, to, (float)i / steps);
                data.delta = next - data.position;
                data.position = next;
                ProcessDrag(data);
                Host.RunFrame();
            }
            data.delta = Vector2.zero;
            Release(data, target);
        }

        /// <summary>Submit (the UI "confirm" action) to the first handler from target upwards.</summary>
        public static void Submit(GameObject target)
        {
            // Unity's module sends submit only to the selected object, with Execute; this takes
            // any target and walks up its parents.
            ExecuteEvents.ExecuteHierarchy(target, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }

        // ------------------------------------------------------------------
        private static PointerEventData NewPress(int button)
        {
            PointerEventData data = Pointer;
            data.button = (PointerEventData.InputButton)button;
            data.delta = Vector2.zero;
            return data;
        }

        private static void Press(PointerEventData data, GameObject currentOverGo)
        {
            // No click count or click time is kept, unlike Unity's module, so double clicks are
            // not told apart.
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;

            // Pressing outside the selected object's hierarchy deselects it.
            EventSystem eventSystem = EventSystem.current;
            GameObject selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
            if (selectHandler != eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(null, data);
            }

            GameObject newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, data, ExecuteEvents.pointerDownHandler);
            GameObject newClick = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
            if (newPressed == null)
            {
                newPressed = newClick;
            }
            data.pointerPress = newPressed;
            data.pointerClick = newClick;

            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
        }

        private static void ProcessDrag(PointerEventData data)
        {
            // Unity's module also skips dragging while the cursor is locked; no cursor lock state
            // is checked here.
            if (!data.IsPointerMoving() || data.pointerDrag == null)
            {
                return;
            }
            if (!data.dragging)
            {
                float threshold = EventSystem.current.pixelDragThreshold;
                if (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= threshold * threshold)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                }
            }
            if (data.dragging)
            {
                // Dragging away from what was pressed cancels its click.
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                }
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
        }

        private static void Release(PointerEventData data, GameObject currentOverGo)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);

            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
            if (data.pointerClick != null && data.pointerClick == clickHandler && data.eligibleForClick)
            {
                ExecuteEvents.Execute(data.pointerClick, data, ExecuteEvents.pointerClickHandler);
            }
            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(currentOverGo, data, ExecuteEvents.dropHandler);
            }

            data.eligibleForClick = false;
            data.pointerPress = null;
            data.pointerClick = null;

            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            // After a release, Unity's module redoes exit and enter when the object under the
            // pointer has changed; here hover changes only through PointerEnter and PointerExit.
            data.dragging = false;
            data.pointerDrag = null;
        }

        private static void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || data.pointerEnter == null)
            {
                foreach (GameObject go in data.hovered.ToArray())
                {
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                }
                data.hovered.Clear();
                if (newEnterTarget == null)
                {
                    data.pointerEnter = null;
                    return;
                }
            }

            if (data.pointerEnter == newEnterTarget && newEnterTarget != null)
            {
                return;
            }

            GameObject commonRoot = FindCommonRoot(data.pointerEnter, newEnterTarget);

            if (data.pointerEnter != null)
            {
                Transform t = data.pointerEnter.transform;
                while (t != null)
                {
                    if (commonRoot != null && commonRoot.transform == t)
                    {
                        break;
                    }
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                    t = t.parent;
                }
            }

            data.pointerEnter = newEnterTarget;
            if (newEnterTarget != null)
            {
                Transform t = newEnterTarget.transform;
                while (t != null && t.gameObject != commonRoot)
                {
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                    data.hovered.Add(t.gameObject);
                    t = t.parent;
                }
            }
        }

        private static GameObject FindCommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            List<Transform> chain = new List<Transform>();
            for (Transform t = a.transform; t != null; t = t.parent)
            {
                chain.Add(t);
            }
            for (Transform t = b.transform; t != null; t = t.parent)
            {
                if (chain.Contains(t))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
