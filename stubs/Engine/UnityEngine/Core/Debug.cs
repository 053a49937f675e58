// Stand-in for UnityEngine (core): Debug, printing log lines to standard output from any thread and raising Application's log events.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => WriteException(exception);
        public static void LogException(Exception exception, Object context) => WriteException(exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, message);
        }

        public static void Assert(bool condition, object message, Object context) => Assert(condition, message);

        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

        static void WriteException(Exception e)
        {
            if (e == null) { Write(LogType.Exception, "null exception"); return; }
            Emit(LogType.Exception, e.GetType().FullName + ": " + e.Message, e.StackTrace ?? "");
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : (message is Object o && !o ? "null" : message.ToString());
            Emit(type, text, "");
        }

        static void Emit(LogType type, string text, string stackTrace)
        {
            string prefix = type switch
            {
                LogType.Warning => "Warning: ",
                LogType.Error => "Error: ",
                LogType.Assert => "Assert: ",
                LogType.Exception => "Exception: ",
                _ => ""
            };
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + text);
                if (type == LogType.Exception && stackTrace.Length > 0) Console.Out.WriteLine(stackTrace);
                Console.Out.Flush();
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
