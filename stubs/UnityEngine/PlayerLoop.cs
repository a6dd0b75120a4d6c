// Stands in for Unity's player loop: message dispatch by reflection (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit) honouring
// [DefaultExecutionOrder], the coroutine scheduler, deferred destruction and the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        private sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
            public int Order;
        }

        private const int WaitNone = 0, WaitFrame = 1, WaitSeconds = 2, WaitFixed = 3, WaitObject = 4;

        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        private static readonly List<MonoBehaviour> s_Registered = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> s_Delayed = new List<KeyValuePair<Object, double>>();
        private static bool s_SortDirty;
        private static int s_Seq;
        private static int s_FixedStep;
        private static bool s_InResumeFixed;
        private static bool s_InFrame;
        private static bool s_QuitPending;

        /// <summary>While positive, no lifecycle message is sent (used while cloning).</summary>
        internal static int Suspend;

        internal static int NextSeq()
        {
            return ++s_Seq;
        }

        // ------------------------------------------------------------------ messages

        private static Messages Get(Type t)
        {
            if (!s_Messages.TryGetValue(t, out Messages m))
            {
                m = new Messages
                {
                    Awake = Find(t, "Awake"),
                    OnEnable = Find(t, "OnEnable"),
                    Start = Find(t, "Start"),
                    FixedUpdate = Find(t, "FixedUpdate"),
                    Update = Find(t, "Update"),
                    LateUpdate = Find(t, "LateUpdate"),
                    OnDisable = Find(t, "OnDisable"),
                    OnDestroy = Find(t, "OnDestroy"),
                    OnApplicationQuit = Find(t, "OnApplicationQuit"),
                    Order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0
                };
                s_Messages[t] = m;
            }
            return m;
        }

        private static MethodInfo Find(Type t, string name, params Type[] args)
        {
            for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(ScriptableObject) && k != typeof(Object); k = k.BaseType)
            {
                MethodInfo m = k.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        private static void Send(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                ReportException(e, target);
            }
        }

        internal static void ReportException(Exception e, Object context)
        {
            Host.ExceptionCount++;
            Debug.LogException(e, context);
        }

        /// <summary>A new asset (ScriptableObject) gets Awake and OnEnable.</summary>
        internal static void AwakeAsset(ScriptableObject so)
        {
            Messages m = Get(so.GetType());
            Send(so, m.Awake);
            Send(so, m.OnEnable);
        }

        private static void Broadcast(Func<Messages, MethodInfo> pick, object[] args)
        {
            foreach (MonoBehaviour b in s_Registered.ToArray())
            {
                if (b.m_Registered)
                {
                    Send(b, pick(Get(b.GetType())), args);
                }
            }
        }

        // ------------------------------------------------------------------ activation

        private static bool LifecycleOff(GameObject go)
        {
            return go == null || go.m_Scene == null || SceneRuntime.Building != null || Suspend > 0;
        }

        /// <summary>The behaviour joins the update lists (and Start, once) and gets OnEnable.</summary>
        private static void Register(MonoBehaviour b)
        {
            b.m_Registered = true;
            s_Registered.Add(b);
            s_SortDirty = true;
            if (!b.m_Started)
            {
                s_PendingStart.Add(b);
            }
            Send(b, Get(b.GetType()).OnEnable);
        }

        /// <summary>The behaviour leaves the update lists and gets OnDisable.</summary>
        private static void Unregister(MonoBehaviour b)
        {
            b.m_Registered = false;
            s_Registered.Remove(b);
            Send(b, Get(b.GetType()).OnDisable);
        }

        /// <summary>The behaviour's object goes inactive or away: OnDisable if it was enabled, and its coroutines stop.</summary>
        private static void Stop(MonoBehaviour b)
        {
            if (b.m_Registered)
            {
                Unregister(b);
            }
            StopAllCoroutines(b);
        }

        private static void ActivateBehaviour(MonoBehaviour b)
        {
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || go == null || !go.activeInHierarchy)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, Get(b.GetType()).Awake);
                if (b.m_Destroyed || !go.activeInHierarchy)
                {
                    return;
                }
            }
            if (b.m_Enabled && !b.m_Registered)
            {
                Register(b);
            }
        }

        internal static void OnComponentAdded(MonoBehaviour b)
        {
            if (!LifecycleOff(b.m_GameObject))
            {
                ActivateBehaviour(b);
            }
        }

        internal static void OnEnabledChanged(MonoBehaviour b)
        {
            GameObject go = b.m_GameObject;
            if (LifecycleOff(go) || !go.activeInHierarchy || !b.m_Awoken || b.m_Destroyed)
            {
                return;
            }
            if (b.m_Enabled && !b.m_Registered)
            {
                Register(b);
            }
            else if (!b.m_Enabled && b.m_Registered)
            {
                Unregister(b);
            }
        }

        private static List<MonoBehaviour> Behaviours(GameObject root, bool activeOnly)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            CollectBehaviours(root, activeOnly, list);
            return list;
        }

        private static void CollectBehaviours(GameObject go, bool activeOnly, List<MonoBehaviour> list)
        {
            if (activeOnly && !go.m_ActiveSelf)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb)
                {
                    list.Add(mb);
                }
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                CollectBehaviours(t.gameObject, activeOnly, list);
            }
        }

        /// <summary>The object became active in the hierarchy: Awake (once) and OnEnable, parents first.</summary>
        internal static void Activate(GameObject go)
        {
            if (LifecycleOff(go) || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in Behaviours(go, true))
            {
                ActivateBehaviour(b);
            }
        }

        /// <summary>The object became inactive in the hierarchy: OnDisable, and its coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            if (go.m_Scene == null)
            {
                return;
            }
            foreach (MonoBehaviour b in Behaviours(go, false))
            {
                Stop(b);
            }
        }

        /// <summary>After a scene was built: Awake + OnEnable for every new active behaviour, by execution order.</summary>
        internal static void ActivateDeferred(List<GameObject> objects)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (!go.m_Destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (c is MonoBehaviour mb && (!mb.m_Awoken || (mb.m_Enabled && !mb.m_Registered)))
                        {
                            list.Add(mb);
                        }
                    }
                }
            }
            list.Sort(Compare);
            foreach (MonoBehaviour b in list)
            {
                ActivateBehaviour(b);
            }
        }

        private static int Compare(MonoBehaviour a, MonoBehaviour b)
        {
            // Only [DefaultExecutionOrder] sets the order here, whereas Unity also applies the
            // project's Script Execution Order settings; equal orders fall back to m_Seq, where
            // Unity leaves their order undefined.
            int c = Get(a.GetType()).Order.CompareTo(Get(b.GetType()).Order);
            return c != 0 ? c : a.m_Seq.CompareTo(b.m_Seq);
        }

        // ------------------------------------------------------------------ frame

        internal static void RunFrame()
        {
            if (Host.QuitRequested)
            {
                return;
            }
            s_InFrame = true;
            try
            {
                Time.s_FrameCount++;
                float dt = Host.FrameTime;
                Time.s_UnscaledDeltaTime = dt;
                Time.s_DeltaTime = dt * Time.timeScale;
                Time.s_Time += Time.s_DeltaTime;
                Host.CallBeginFrameInput();

                SceneRuntime.ProcessPending();
                RunStarts();

                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    s_FixedStep++;
                    Time.s_InFixedStep = true;
                    try
                    {
                        RunStarts();
                        ForEach(m => m.FixedUpdate);
                        ResumeFixed();
                    }
                    finally
                    {
                        Time.s_InFixedStep = false;
                    }
                }

                RunStarts();
                ForEach(m => m.Update);
                ResumeCoroutines();
                ForEach(m => m.LateUpdate);
                ProcessDestroys();
            }
            finally
            {
                s_InFrame = false;
            }
            if (s_QuitPending)
            {
                DoQuit();
            }
        }

        private static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                Array.Sort(batch, Compare);
                foreach (MonoBehaviour b in batch)
                {
                    if (b.m_Registered && !b.m_Started && !b.m_Destroyed)
                    {
                        b.m_Started = true;
                        Send(b, Get(b.GetType()).Start);
                    }
                }
            }
        }

        private static void ForEach(Func<Messages, MethodInfo> pick)
        {
            if (s_SortDirty)
            {
                s_Registered.Sort(Compare);
                s_SortDirty = false;
            }
            foreach (MonoBehaviour b in s_Registered.ToArray())
            {
                if (b.m_Registered && b.m_Started && !b.m_Destroyed)
                {
                    MethodInfo m = pick(Get(b.GetType()));
                    if (m != null)
                    {
                        Send(b, m);
                    }
                }
            }
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.m_GameObject != null && !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            if (c.m_Done)
            {
                return;
            }
            c.m_Wait = WaitNone;
            bool more;
            try
            {
                more = c.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                ReportException(e, c.m_Owner);
                Finish(c);
                return;
            }
            if (c.m_Done)
            {
                return;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            object y = c.m_Routine.Current;
            c.m_Until = Time.s_FrameCount;
            switch (y)
            {
                case WaitForSeconds w:
                    c.m_Wait = WaitSeconds;
                    c.m_WaitOn = Time.s_FrameCount;
                    c.m_Until = Time.s_Time + w.m_Seconds;
                    break;
                case WaitForFixedUpdate _:
                    c.m_Wait = WaitFixed;
                    c.m_Until = Time.s_InFixedStep && !s_InResumeFixed ? s_FixedStep : s_FixedStep + 1;
                    break;
                case Coroutine other:
                    c.m_Wait = WaitObject;
                    c.m_WaitOn = other;
                    other.m_Waiter = c;
                    break;
                case AsyncOperation _:
                case CustomYieldInstruction _:
                    c.m_Wait = WaitObject;
                    c.m_WaitOn = y;
                    break;
                case IEnumerator nested:
                    Coroutine child = new Coroutine { m_Owner = c.m_Owner, m_Routine = nested, m_Waiter = c };
                    c.m_Wait = WaitObject;
                    c.m_WaitOn = child;
                    s_Coroutines.Add(child);
                    Step(child);
                    break;
                default:
                    c.m_Wait = WaitFrame;
                    break;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            Coroutine w = c.m_Waiter;
            if (w != null && !w.m_Done && w.m_Wait == WaitObject && w.m_WaitOn == c)
            {
                Step(w);
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case WaitFrame:
                    return Time.s_FrameCount > c.m_Until;
                case WaitSeconds:
                    return Time.s_FrameCount > (int)c.m_WaitOn && Time.s_Time >= c.m_Until - 1e-6;
                case WaitObject:
                    switch (c.m_WaitOn)
                    {
                        case Coroutine other:
                            return other.m_Done;
                        case AsyncOperation op:
                            return op.isDone;
                        case CustomYieldInstruction cy:
                            if (Time.s_FrameCount <= c.m_Until)
                            {
                                return false;
                            }
                            try
                            {
                                return !cy.keepWaiting;
                            }
                            catch (Exception e)
                            {
                                ReportException(e, c.m_Owner);
                                c.m_Done = true;
                                return false;
                            }
                    }
                    return true;
            }
            return false;
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && Ready(c))
                {
                    Step(c);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static void ResumeFixed()
        {
            s_InResumeFixed = true;
            try
            {
                foreach (Coroutine c in s_Coroutines.ToArray())
                {
                    if (!c.m_Done && c.m_Wait == WaitFixed && s_FixedStep >= c.m_Until)
                    {
                        Step(c);
                    }
                }
            }
            finally
            {
                s_InResumeFixed = false;
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner == owner && c == routine)
                {
                    c.m_Done = true;
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (ReferenceEquals(c.m_Owner, owner))
                {
                    c.m_Done = true;
                }
            }
        }

        // ------------------------------------------------------------------ destruction

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                s_Delayed.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            }
            else if (!s_DestroyQueue.Contains(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            for (int i = s_Delayed.Count - 1; i >= 0; i--)
            {
                if (Time.s_Time >= s_Delayed[i].Value - 1e-6)
                {
                    s_DestroyQueue.Add(s_Delayed[i].Key);
                    s_Delayed.RemoveAt(i);
                }
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o))
            {
                return;
            }
            switch (o)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb && c.m_GameObject.m_Scene != null)
                    {
                        Retire(mb);
                    }
                    c.m_GameObject.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                case ScriptableObject so:
                    Send(so, Get(so.GetType()).OnDisable);
                    Send(so, Get(so.GetType()).OnDestroy);
                    so.m_Destroyed = true;
                    break;
                default:
                    o.m_Destroyed = true;
                    break;
            }
        }

        private static void Retire(MonoBehaviour b)
        {
            Stop(b);
            if (b.m_Awoken && !b.m_Destroyed)
            {
                Send(b, Get(b.GetType()).OnDestroy);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            SceneRuntime.Collect(go, all);
            if (go.m_Scene != null)
            {
                List<MonoBehaviour> list = Behaviours(go, false);
                foreach (MonoBehaviour b in list)
                {
                    Stop(b);
                }
                foreach (MonoBehaviour b in list)
                {
                    if (b.m_Awoken)
                    {
                        Send(b, Get(b.GetType()).OnDestroy);
                    }
                }
            }
            go.m_Transform.Detach();
            MarkDestroyed(all);
        }

        private static void MarkDestroyed(List<GameObject> objects)
        {
            foreach (GameObject g in objects)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
        }

        // ------------------------------------------------------------------ quit / reset

        internal static void RequestQuit()
        {
            if (s_InFrame)
            {
                s_QuitPending = true;
            }
            else
            {
                DoQuit();
            }
        }

        private static void DoQuit()
        {
            s_QuitPending = false;
            if (Host.QuitRequested)
            {
                return;
            }
            Host.QuitRequested = true;
            Broadcast(m => m.OnApplicationQuit, null);
            foreach (SceneData scene in new List<SceneData>(SceneRuntime.LoadedScenes()))
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    DestroyNow(root);
                }
            }
        }

        internal static void ResetAll()
        {
            MarkDestroyed(SceneRuntime.AllObjects());
            s_Registered.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_Delayed.Clear();
            s_FixedStep = 0;
            s_QuitPending = false;
            s_InFrame = false;
            Suspend = 0;
            Time.Reset();
            SceneRuntime.Reset();
            Resources.ClearCache();
        }

        // ------------------------------------------------------------------ queries

        internal static GameObject FindLive(string nameOrPath, bool activeOnly = false)
        {
            string first = nameOrPath.TrimStart('/');
            string rest = null;
            int slash = first.IndexOf('/');
            if (slash >= 0)
            {
                rest = first.Substring(slash + 1);
                first = first.Substring(0, slash);
            }
            GameObject fallback = null;
            foreach (GameObject go in SceneRuntime.AllObjects())
            {
                if (go.m_Name != first)
                {
                    continue;
                }
                GameObject found = go;
                if (rest != null)
                {
                    Transform t = go.m_Transform.Find(rest);
                    found = t != null ? t.gameObject : null;
                }
                if (found == null)
                {
                    continue;
                }
                if (found.activeInHierarchy)
                {
                    return found;
                }
                if (!activeOnly && fallback == null)
                {
                    fallback = found;
                }
            }
            return fallback;
        }

        internal static IEnumerable<Object> FindAllOfType(Type type, bool includeInactive)
        {
            foreach (GameObject go in SceneRuntime.AllObjects())
            {
                if (type == typeof(GameObject))
                {
                    if (includeInactive || go.activeInHierarchy)
                    {
                        yield return go;
                    }
                    continue;
                }
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        private static readonly Dictionary<(Type, string), PropertyInfo> s_ShownProps = new Dictionary<(Type, string), PropertyInfo>();

        /// <summary>The type's readable public property of that name that holds a string or a Sprite, or null.</summary>
        private static PropertyInfo ShownProperty(Type type, string name)
        {
            if (!s_ShownProps.TryGetValue((type, name), out PropertyInfo prop))
            {
                prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null && ((prop.PropertyType != typeof(string) && prop.PropertyType != typeof(Sprite)) || !prop.CanRead || prop.GetIndexParameters().Length > 0))
                {
                    prop = null;
                }
                s_ShownProps[(type, name)] = prop;
            }
            return prop;
        }

        internal static string Dump()
        {
            StringBuilder sb = new StringBuilder();
            foreach (SceneData scene in SceneRuntime.LoadedScenes())
            {
                sb.Append("Scene \"").Append(scene.Name).Append("\" (").Append(scene.BuildIndex).AppendLine(")");
                foreach (GameObject root in scene.Roots)
                {
                    DumpObject(sb, root, 1);
                }
            }
            return sb.ToString();
        }

        private static void DumpObject(StringBuilder sb, GameObject go, int depth)
        {
            Vector3 p = go.m_Transform.position;
            sb.Append(' ', depth * 2).Append(go.m_Name);
            sb.Append(go.m_ActiveSelf ? (go.activeInHierarchy ? " [active]" : " [active, parent inactive]") : " [inactive]");
            sb.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
            foreach (Component c in go.m_Components)
            {
                // A component's text and sprite, as the screen would show them.
                foreach (string name in new[] { "text", "sprite" })
                {
                    object value = null;
                    try
                    {
                        value = ShownProperty(c.GetType(), name)?.GetValue(c);
                    }
                    catch (Exception)
                    {
                    }
                    if (value is string text)
                    {
                        sb.Append(" text=\"").Append(text.Replace("\n", "\\n")).Append('"');
                    }
                    else if (value is Sprite sprite && sprite != null)
                    {
                        sb.Append(" sprite=\"").Append(sprite.name).Append('"');
                    }
                }
            }
            sb.AppendLine();
            foreach (Transform child in go.m_Transform.m_Children)
            {
                DumpObject(sb, child.gameObject, depth + 1);
            }
        }
    }
}
