// Stands in for the Unity player itself: the host side that the start program and the tests drive
// (scene registry, simulated frame loop, platform knobs, logging hook, scene dump).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static partial class Host
    {
        // ------------------------------------------------------------------
        // Configuration (kept by Reset)

        /// <summary>Receives every Debug.Log* line; default writes to Console.Out.</summary>
        public static Action<LogType, string> Log = DefaultLog;

        /// <summary>Application.persistentDataPath.</summary>
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "GamePersistentData");

        public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
        public static bool IsMobilePlatform;
        public static bool IsEditor;
        public static bool IsDebugBuild;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;

        public static void SetPlatform(RuntimePlatform platform, bool mobile, bool devBuild)
        {
            Platform = platform;
            IsMobilePlatform = mobile;
            IsDebugBuild = devBuild;
        }

        /// <summary>Simulated length of one frame in unscaled seconds.</summary>
        public const float FrameTime = 1f / 60f;

        // ------------------------------------------------------------------
        // Runtime state (cleared by Reset)

        /// <summary>Exceptions thrown out of engine messages, coroutines and scene builders.</summary>
        public static int ExceptionCount;

        /// <summary>Set by Application.Quit; RunFrame does nothing afterwards.</summary>
        public static bool QuitRequested;

        /// <summary>URLs passed to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        // ------------------------------------------------------------------

        /// <summary>Registers how a scene is built; LoadScene(index or name) runs the builder.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            SceneRuntime.Register(buildIndex, name, build);
        }

        /// <summary>Destroys everything (silently, no messages) and clears engine state: scenes, pending loads,
        /// sceneLoaded handlers, coroutines, Resources cache, Time and Input. Keeps the configuration
        /// (Log, PersistentDataPath, platform knobs, Resources.Root) and the registered scenes.</summary>
        public static void Reset()
        {
            PlayerLoop.ResetAll();
            ExceptionCount = 0;
            QuitRequested = false;
            OpenedUrls.Clear();
            ResetInput();
            EngineState.Reset();
        }

        public static void RunFrame()
        {
            PlayerLoop.RunFrame();
        }

        /// <summary>Finds a live GameObject (active or not) by name, or by an "A/B/C" path.</summary>
        public static GameObject Find(string nameOrPath)
        {
            return PlayerLoop.FindLive(nameOrPath);
        }

        /// <summary>Text tree of every loaded scene and the DontDestroyOnLoad objects.</summary>
        public static string DumpScene()
        {
            return PlayerLoop.Dump();
        }

        // Hooks other stand-in files implement (Input state, EventSystem, ...).
        static partial void ResetInput();
        static partial void BeginFrameInput();

        internal static void CallBeginFrameInput()
        {
            BeginFrameInput();
        }

        private static void DefaultLog(LogType type, string message)
        {
            switch (type)
            {
                case LogType.Log:
                    Console.Out.WriteLine(message);
                    break;
                default:
                    Console.Out.WriteLine(type + ": " + message);
                    break;
            }
        }
    }
}
