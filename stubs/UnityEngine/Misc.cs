// Stand-in for Unity's static services (UnityEngine): Time, Application, Input and Touch, Screen,
// Random, Debug, Resources and PlayerPrefs. Input is what the host sets (Host.SetTouches/SetKeys).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Engine.deltaTime; } }
        public static float time { get { return (float)Engine.time; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.time - Engine.levelLoadTime); } }
    }

    public enum RuntimePlatform { Android = 11 }

    public static class Application
    {
        public static string loadedLevelName { get { return Engine.levelName; } }
        /// <summary>
        /// Always Android here, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>The scene switches at the end of the frame.</summary>
        public static void LoadLevel(string name) { Engine.RequestLoad(name, false, 0); }

        /// <summary>The scene switches after a few frames of rising progress.</summary>
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, false, 3); }

        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.RequestLoad(name, true, 3); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        internal static Touch[] current = new Touch[0];
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        /// <summary>True on the first frame the key is held.</summary>
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }

        internal static void BeginFrame() { pressed = new HashSet<KeyCode>(held.Except(heldBefore)); }
        internal static void EndFrame() { heldBefore = new HashSet<KeyCode>(held); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size of 1280 by 720, while Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        static int seedValue;

        public static int seed
        {
            get { return seedValue; }
            // Reseeds System.Random, so a given seed gives a different sequence of values than
            // Unity's own generator.
            set { seedValue = value; rng = new System.Random(value); }
        }

        /// <summary>min to max, both included.</summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

        /// <summary>min included, max excluded.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        internal static void LogError(object message) { Console.WriteLine("Error: " + message); }
        internal static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        /// <summary>The images under Resources/path beside the program, by file name, each a Texture2D asset.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var found = new List<Object>();
            // Every file in the folder becomes a Texture2D whatever its extension, and a type that
            // cannot hold one gets an empty array, unlike Unity, which loads real assets.
            if (Directory.Exists(dir) && systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
                foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    Texture2D tex;
                    if (!loaded.TryGetValue(file, out tex))
                        loaded[file] = tex = new Texture2D(0, 0) { name = Path.GetFileNameWithoutExtension(file) };
                    found.Add(tex);
                }
            Array result = Array.CreateInstance(systemTypeInstance, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }
    }

    /// <summary>Kept in PlayerPrefs.txt in the working folder: one "key, tab, value" a line, written by Save.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FileName)
                        ? File.ReadAllLines(FileName).Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { File.WriteAllLines(FileName, Values.Select(kv => kv.Key + "\t" + kv.Value)); }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            // Values are kept as untyped text, so a key set with SetString parses here if its text
            // is a number, whereas Unity returns the default for a key stored as another type.
            return Values.ContainsKey(key) && int.TryParse(Values[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return Values.ContainsKey(key) && float.TryParse(Values[key], NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }
    }
}
