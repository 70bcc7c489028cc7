// Plain stand-in for the Unity engine, not the engine: Gizmos renders nothing and counts its draw
// calls by kind, so a run can show what was drawn; Debug writes to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        static readonly Dictionary<string, int> counts = new Dictionary<string, int>();

        public static Color color { get; set; }

        /// <summary>
        /// Draw calls since the last ResetCounts, by method name.
        /// </summary>
        public static IReadOnlyDictionary<string, int> Counts => counts;

        public static void ResetCounts() => counts.Clear();

        public static void DrawLine(Vector3 from, Vector3 to) => Count(nameof(DrawLine));
        public static void DrawWireCube(Vector3 center, Vector3 size) => Count(nameof(DrawWireCube));
        public static void DrawCube(Vector3 center, Vector3 size) => Count(nameof(DrawCube));
        public static void DrawSphere(Vector3 center, float radius) => Count(nameof(DrawSphere));

        static void Count(string kind) => counts[kind] = counts.GetValueOrDefault(kind) + 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
    }
}
