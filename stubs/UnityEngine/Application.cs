// Stands in for UnityEngine.Application (platform knobs come from Host), RuntimePlatform and SystemLanguage.
namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform => Host.Platform;

        public static bool isMobilePlatform => Host.IsMobilePlatform;

        public static bool isEditor => Host.IsEditor;

        public static bool isPlaying => true;

        public static string persistentDataPath => Host.PersistentDataPath;

        /// <summary>
        /// This value is fixed here, whereas Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";

        public static SystemLanguage systemLanguage => Host.SystemLanguage;

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            // Nothing is opened: unlike Unity, this stub only records and logs the URL.
            Host.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoop.RequestQuit();
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Polish = 27,
        Portuguese = 28,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }
}
