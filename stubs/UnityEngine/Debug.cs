// Stand-in for the Unity engine's Debug log: each line is printed to the console with its level and
// kept in Debug.Logs (a stand-in record).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Stand-in record: every line logged, as printed.</summary>
        public static readonly List<string> Logs = new List<string>();

        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception", exception); }

        private static void Write(string level, object message)
        {
            string line = "[" + level + "] " + (message == null ? "Null" : message.ToString());
            lock (Logs)
            {
                Logs.Add(line);
                Console.Out.WriteLine(line);
            }
        }
    }
}
