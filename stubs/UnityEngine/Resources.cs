// Stands in for UnityEngine.Resources: Load reads Assets/Resources/<path>.json (format in README.md),
// caching each asset per path so shared references stay shared.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static string s_Root;
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        /// <summary>The Assets/Resources folder; found by walking up from the current directory, then from the
        /// app's base directory, then from this source file's folder (builds with an outside artifacts path).</summary>
        public static string Root
        {
            get { return s_Root ?? (s_Root = FindRoot()); }
            set { s_Root = value; }
        }

        private static string FindRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, SourceFolder() })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "Assets", "Resources");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
        }

        private static string SourceFolder([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path) ?? "/";
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            bool component = typeof(Component).IsAssignableFrom(systemTypeInstance);
            Object asset = LoadAsset(path, component ? typeof(GameObject) : systemTypeInstance);
            if (asset is GameObject go && component)
            {
                return go.GetComponent(systemTypeInstance);
            }
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        internal static Object LoadAsset(string path, Type type)
        {
            // The cache is keyed by path alone, so the type passed on the first load of a path
            // decides what gets built. A later load of that path that asks for another type gets
            // the cached asset, which Load then turns into null. Unity instead uses the type as a
            // filter among the assets at a path.
            if (s_Cache.TryGetValue(path, out Object cached) && cached != null)
            {
                return cached;
            }
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            JObject json;
            try
            {
                json = JObject.Parse(File.ReadAllText(file));
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: cannot read " + file + ": " + e.Message);
                return null;
            }
            Object asset = Serializer.CreateAsset(json, type, Path.GetFileName(path));
            if (asset == null)
            {
                return null;
            }
            s_Cache[path] = asset;
            Serializer.FillAsset(asset, json);
            return asset;
        }
    }
}
