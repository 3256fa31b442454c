// Stand-in for the Unity engine (not Unity's code): settings storage, screen, time, input, log and the
// small types that src/ calls.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Kept in a plain text file, a "key=i:value" or "key=f:value" line each, read at first use and
    /// written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static string file = "PlayerPrefs.txt";
        private static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                    {
                        int i = line.IndexOf('=');
                        values[line.Substring(0, i)] = line.Substring(i + 1);
                    }
                }
                return values;
            }
        }

        internal static void Open(string path)
        {
            file = path;
            values = null;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string v) && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i:" + value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        /// <summary>
        /// Only this call writes the file here, unlike Unity, which also writes preferences to disk
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public static class Input
    {
        /// <summary>
        /// The key released in this frame.
        /// </summary>
        internal static KeyCode key;

        public static bool GetKeyUp(KeyCode code)
        {
            return code != KeyCode.None && code == key;
        }
    }

    public static class Application
    {
        internal static bool quitting;

        /// <summary>
        /// Only sets a flag here, unlike Unity, where Quit closes the player.
        /// </summary>
        public static void Quit()
        {
            quitting = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public enum ForceMode
    {
        Force,
        Impulse
    }

    public enum SendMessageOptions
    {
        DontRequireReceiver
    }

    public class ExecuteInEditModeAttribute : System.Attribute
    {
    }
}
