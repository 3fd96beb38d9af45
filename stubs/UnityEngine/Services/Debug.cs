// Stand-in for UnityEngine.Debug: log lines go to standard output (warning:/error:/exception: prefixes).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();
        /// <summary>
        /// Always true here; Unity gives false in a non-development player build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(string line)
        {
            lock (gate) Console.Out.WriteLine(line);
        }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(Text(message)); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write("warning: " + Text(message)); }
        public static void LogError(object message) { Write("error: " + Text(message)); }
        public static void LogException(Exception exception)
        {
            Write("exception: " + exception.GetType().Name + ": " + exception.Message);
            lock (gate) Console.Error.WriteLine(exception);
        }
    }
}
