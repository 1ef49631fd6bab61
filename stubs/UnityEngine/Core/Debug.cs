// Stand-in for the Unity engine: Debug, printing each log call as one console line and keeping the recent lines in Debug.Lines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        private const int MaxLines = 2000;

        /// <summary>Stand-in only: the last lines logged, oldest first, so tests and the start can read them.</summary>
        public static readonly List<string> Lines = new List<string>();

        /// <summary>Stand-in only: the exceptions logged (also those thrown by messages and coroutines).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Stand-in only: whether lines are also printed to the console.</summary>
        public static bool Echo { get; set; } = true;

        internal static void Reset()
        {
            Lines.Clear();
            Exceptions.Clear();
        }

        private static void Write(string kind, object message)
        {
            string text = message is null ? "Null" : message.ToString();
            string line = (kind == null ? "" : kind + ": ") + text.Replace("\r\n", " | ").Replace("\n", " | ");
            lock (Lines)
            {
                Lines.Add(line);
                if (Lines.Count > MaxLines)
                {
                    Lines.RemoveRange(0, Lines.Count - MaxLines);
                }
            }
            if (Echo)
            {
                Console.WriteLine(line);
            }
        }

        public static void Log(object message) => Write(null, message);

        public static void LogWarning(object message) => Write("Warning", message);

        public static void LogError(object message) => Write("Error", message);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            lock (Lines)
            {
                Exceptions.Add(exception);
            }
            Write("Exception", exception.GetType().Name + ": " + exception.Message + " at " + FirstFrame(exception));
        }

        private static string FirstFrame(Exception e)
        {
            string trace = e.StackTrace ?? "";
            int end = trace.IndexOf('\n');
            return (end < 0 ? trace : trace.Substring(0, end)).Trim();
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
        }
    }
}
