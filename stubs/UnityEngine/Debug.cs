/*
 * Stand-in for UnityEngine.Debug: every message goes to Application.logMessageReceived (the host
 * prints it from there); the drawing helpers draw nothing.
 */
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Application.RaiseLog(Str(message), "", LogType.Log); }

        /// <summary>
        /// The context object is dropped here and in the other context overloads; Unity uses it
        /// only to point the editor's console at that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarning(object message) { Application.RaiseLog(Str(message), "", LogType.Warning); }

        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogError(object message) { Application.RaiseLog(Str(message), "", LogType.Error); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

        static string Str(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
