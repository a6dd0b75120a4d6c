// Stands in for UnityEngine.Debug: log lines go to Host.Log (Console.Out by default).
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static bool isDebugBuild => Host.IsDebugBuild;

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message) => Host.Log(LogType.Log, Text(message));
        /// <summary>
        /// The context is dropped; in Unity it selects the object when the console entry is
        /// clicked.
        /// </summary>
        public static void Log(object message, Object context) => Host.Log(LogType.Log, Text(message));
        public static void LogWarning(object message) => Host.Log(LogType.Warning, Text(message));
        public static void LogError(object message) => Host.Log(LogType.Error, Text(message));
        public static void LogException(Exception exception, Object context) => Host.Log(LogType.Exception, exception.ToString());

    }
}
