// Stand-in for Unity's application, settings and input holders (UnityEngine: Application, PlayerPrefs, Screen,
// Resolution, QualitySettings, Cursor, Input, GUI, Debug), written for this project.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static string persistent;

        // The folder of the running program.
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        // A folder under the system temp folder unless the host points it elsewhere; it exists once read.
        public static string persistentDataPath
        {
            get
            {
                persistent ??= Path.Combine(Path.GetTempPath(), "persistentData");
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set => persistent = value;
        }

        // Set by Quit, for the host to read.
        public static bool quitRequested { get; internal set; }

        public static void Quit() => quitRequested = true;
    }

    // Kept in memory only.
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void Save() { }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static Resolution[] resolutions => (Resolution[])modes.Clone();
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        internal static int level = 1;

        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // The value the host set with EngineHost.SetAxis.
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
    }

    public static class GUI
    {
        // The text of the last label drawn, for the host to read.
        public static string lastLabel { get; internal set; }

        public static void Label(Rect position, string text) => lastLabel = text;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
