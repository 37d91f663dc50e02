// Stand-in for Unity's engine: time, screen, input, cursor, resources, paths, logging and attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;

        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>The host's part: what the device reports for an axis this frame.</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        /// <summary>
        /// An axis never set reads 0 here, where Unity throws for an axis that is not set up in the
        /// Input Manager.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return axes.TryGetValue(axisName, out float value) ? value : 0; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The host's part: registers what Load returns for a path.</summary>
        public static void Add(string path, Object asset) { assets[path] = asset; }
        public static Object Load(string path) { return assets.TryGetValue(path, out Object asset) ? asset : null; }
    }

    public static class Application
    {
        /// <summary>
        /// The current working directory, not the Assets folder path that Unity gives in the
        /// editor.
        /// </summary>
        public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
    }

    public class AddComponentMenuAttribute : Attribute
    {
        public AddComponentMenuAttribute(string menuName) { }
    }
}
