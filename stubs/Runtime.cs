// Stand-in for the Unity engine: game time, saved preferences, input, the application and the
// attributes that mark what the editor serializes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// Whole numbers by key, kept in memory until Save writes them to the file at path, which the
    /// next run reads.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string file = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            "unity3d", "PlayerPrefs.txt");
        private static Dictionary<string, int> values;

        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = null;
            }
        }

        private static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file)));
            File.WriteAllLines(file, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// The last page that OpenURL handed to the system's browser, in place of the browser.
        /// </summary>
        public static string openedURL { get; set; }

        public static void Quit()
        {
            quitting?.Invoke();
        }

        public static void OpenURL(string url)
        {
            openedURL = url;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
