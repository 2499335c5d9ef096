// Stand-in for Unity's engine: logging (Debug, LogType).
// Every message raises Debug.Logged; it is also written to the console when Debug.echo is true.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>When true, messages are also written to Console.Out.</summary>
        public static bool echo;

        /// <summary>Raised for every message (type, text).</summary>
        public static event Action<LogType, string> Logged;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, Describe(exception));

        static string Describe(Exception e) => e == null ? "Null" : e.GetType().Name + ": " + e.Message;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (echo)
                Console.Out.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            Logged?.Invoke(type, text);
        }
    }
}
