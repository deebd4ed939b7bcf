// Stand-in for the engine's small services: LayerMask, Random, Debug, Screen, SystemInfo and enums.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "MapCanvas", "VisibilityColliders", "VisibilityBlockers" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
                if (NameToLayer(n) >= 0) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        /// <summary>
        /// Warnings and errors are printed to standard output just like Log, unlike Unity, which
        /// records them as warning and error entries.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine(message ?? "Null");
        public static void LogError(object message) => Console.WriteLine(message ?? "Null");
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values, unlike Unity, which reports the actual display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static float dpi => 96f;
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed numbers, unlike Unity, which reports the running device's graphics
        /// limits.
        /// </summary>
        public static int maxTextureSize => 16384;
        public static int graphicsMemorySize => 4096;
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => ReadLine("/sys/class/dmi/id/product_name") ?? "n/a";
        public static string operatingSystem => Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = ReadLine("/etc/machine-id");
                if (id == null) return "n/a";
                using (var sha = SHA1.Create())
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(id))).Replace("-", "").ToLowerInvariant();
            }
        }
        static string ReadLine(string path)
        {
            try { string s = File.ReadAllText(path).Trim(); return s.Length > 0 ? s : null; }
            catch (Exception) { return null; }
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
}
