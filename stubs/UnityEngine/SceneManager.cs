// Stands in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): scenes are built
// in code by builders registered through Host.RegisterScene; a load replaces the current scene.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single is defined here, and every load replaces the active scene. Unity's LoadSceneMode
    /// also has Additive.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0
    }

    public struct Scene
    {
        private readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name => m_Data?.Name;

        public bool isLoaded => m_Data != null && m_Data.Loaded;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(SceneRuntime.Active);
        }

        /// <summary>As in Unity, the load happens at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            SceneRuntime.Request(SceneRuntime.Lookup(sceneBuildIndex, null), new AsyncOperation());
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            SceneRuntime.Request(SceneRuntime.Lookup(-1, sceneName), op);
            return op;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    /// <summary>One loaded scene: its root objects in order.</summary>
    internal sealed class SceneData
    {
        public readonly string Name;
        public readonly int BuildIndex;
        public readonly List<GameObject> Roots = new List<GameObject>();
        public bool Loaded;

        public SceneData(string name, int buildIndex)
        {
            Name = name;
            BuildIndex = buildIndex;
        }
    }

    internal static class SceneRuntime
    {
        internal sealed class Entry
        {
            public int Index;
            public string Name;
            public Action Build;
        }

        private static readonly List<Entry> s_Registered = new List<Entry>();
        private static readonly List<KeyValuePair<Entry, AsyncOperation>> s_Pending = new List<KeyValuePair<Entry, AsyncOperation>>();

        internal static SceneData Active;
        internal static SceneData DontDestroy;
        internal static SceneData Building;
        internal static int TemplateDepth;

        internal static void Register(int index, string name, Action build)
        {
            s_Registered.RemoveAll(e => e.Index == index || e.Name == name);
            s_Registered.Add(new Entry { Index = index, Name = name, Build = build });
        }

        internal static Entry Lookup(int index, string name)
        {
            foreach (Entry e in s_Registered)
            {
                if ((name != null && e.Name == name) || (name == null && e.Index == index))
                {
                    return e;
                }
            }
            // An unregistered scene throws ArgumentException at the LoadScene or LoadSceneAsync
            // call itself, before anything is queued. Unity logs an error instead of throwing.
            throw new ArgumentException("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been registered with Host.RegisterScene");
        }

        internal static void Request(Entry entry, AsyncOperation op)
        {
            s_Pending.Add(new KeyValuePair<Entry, AsyncOperation>(entry, op));
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            Active = null;
            DontDestroy = null;
            Building = null;
            TemplateDepth = 0;
            SceneManager.ClearEvents();
        }

        /// <summary>Scene a newly created GameObject belongs to (null while building a prefab template).</summary>
        internal static SceneData SceneForNewObject()
        {
            if (TemplateDepth > 0)
            {
                return null;
            }
            if (Building != null)
            {
                return Building;
            }
            if (Active == null)
            {
                Active = new SceneData("Untitled", -1) { Loaded = true };
            }
            return Active;
        }

        internal static void SetSceneRecursive(GameObject go, SceneData scene)
        {
            if (go.m_Transform.m_Parent == null && scene != null && !scene.Roots.Contains(go))
            {
                scene.Roots.Add(go);
            }
            SetSceneTree(go, scene);
        }

        private static void SetSceneTree(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            foreach (Transform c in go.m_Transform.m_Children)
            {
                SetSceneTree(c.gameObject, scene);
            }
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.m_Scene == null)
            {
                return;
            }
            if (DontDestroy == null)
            {
                DontDestroy = new SceneData("DontDestroyOnLoad", -1) { Loaded = true };
            }
            if (root.m_Scene == DontDestroy)
            {
                return;
            }
            root.m_Scene.Roots.Remove(root);
            DontDestroy.Roots.Add(root);
            SetSceneTree(root, DontDestroy);
        }

        internal static IEnumerable<SceneData> LoadedScenes()
        {
            if (Active != null)
            {
                yield return Active;
            }
            if (DontDestroy != null)
            {
                yield return DontDestroy;
            }
        }

        /// <summary>Runs the loads requested so far (called at the start of a frame).</summary>
        internal static void ProcessPending()
        {
            int n = s_Pending.Count;
            // Only the n requests queued before this call run. A load requested by a scene builder
            // or a sceneLoaded handler waits for the next frame, which keeps the next-frame timing
            // that LoadScene promises.
            for (int i = 0; i < n && s_Pending.Count > 0; i++)
            {
                KeyValuePair<Entry, AsyncOperation> p = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(p.Key);
                p.Value.m_Done = true;
            }
        }

        private static void Load(Entry entry)
        {
            if (Active != null)
            {
                SceneData old = Active;
                foreach (GameObject root in old.Roots.ToArray())
                {
                    PlayerLoop.DestroyNow(root);
                }
                old.Loaded = false;
            }
            SceneData scene = new SceneData(entry.Name, entry.Index);
            Active = scene;
            Building = scene;
            try
            {
                entry.Build?.Invoke();
                List<GameObject> built = new List<GameObject>();
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    Collect(root, built);
                }
                foreach (GameObject go in built)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        Serializer.FillPlaceholders(c);
                    }
                }
            }
            catch (Exception e)
            {
                PlayerLoop.ReportException(e, null);
            }
            finally
            {
                Building = null;
            }
            scene.Loaded = true;
            PlayerLoop.ActivateDeferred(AllObjects());
            SceneManager.RaiseSceneLoaded(new Scene(scene), LoadSceneMode.Single);
        }

        /// <summary>Every object of every loaded scene (and DontDestroyOnLoad), parents first.</summary>
        internal static List<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (SceneData scene in LoadedScenes())
            {
                foreach (GameObject root in scene.Roots)
                {
                    Collect(root, all);
                }
            }
            return all;
        }

        internal static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.m_Transform.m_Children)
            {
                Collect(c.gameObject, list);
            }
        }
    }
}
