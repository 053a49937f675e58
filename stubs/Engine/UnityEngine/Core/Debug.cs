// Stand-in for UnityEngine (core): Debug, printing log lines to standard output from any thread.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context argument is ignored here, as in the other context overloads; in Unity it
        /// links the Console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);

        public static void LogException(Exception exception)
        {
            if (exception == null) { Write("Exception: ", "null"); return; }
            Emit("Exception: " + exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
        }

        /// <summary>
        /// Both DrawRay overloads do nothing in this stub, while Unity draws the line in the Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : (message is Object o && !o ? "null" : message.ToString());
            Emit(prefix + text, null);
        }

        static void Emit(string line, string stackTrace)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine(line);
                if (!string.IsNullOrEmpty(stackTrace)) Console.Out.WriteLine(stackTrace);
                Console.Out.Flush();
            }
        }
    }
}
