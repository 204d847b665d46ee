// Stand-in for the Unity engine (UnityEngine): Debug and its logger. Everything logged is printed to stdout, warnings
// and errors with a prefix; lines drawn for the scene view draw nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler { }

    public class Logger : ILogger
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            Debug.Write(logType, args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public void LogException(Exception exception, Object context)
        {
            string[] lines = exception.ToString().Split('\n');
            // Only the first 12 lines of the exception text are kept, where Unity logs the whole
            // stack trace.
            Debug.Write(LogType.Exception, string.Join("\n", lines.Take(12)).TrimEnd());
        }
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();
        private static readonly Logger s_Logger = new Logger();

        public static ILogger logger { get { return s_Logger; } }

        internal static void Write(LogType type, string message)
        {
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Error || type == LogType.Assert ? "Error: " : "";
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + message);
                Console.Out.Flush();
            }
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message)); }
        /// <summary>
        /// The context is ignored here, while Unity uses it to point at an object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
