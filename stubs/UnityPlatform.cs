// Stand-in for Unity's platform services (namespace UnityEngine): log, application, PlayerPrefs in
// a file, WWW over plain HTTP, JsonUtility handed on to Newtonsoft.Json, textures and sprites
// (blank: nothing is drawn here), and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        public static RuntimePlatform platform =>
            Environment.OSVersion.Platform == PlatformID.Win32NT ? RuntimePlatform.WindowsPlayer
            : Environment.OSVersion.Platform == PlatformID.MacOSX ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    /// <summary>Kept in the JSON file that PLAYERPREFS_FILE names (playerprefs.json in the working
    /// directory by default), read at first use and written by Save and on quit.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
        static Store Data => store ?? (store = File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store());

        internal static void Reload() => store = null;

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Data.strings.Remove(key);
            Data.ints[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Data.ints.Remove(key);
            Data.strings[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>A plain GET, done when it is made; a coroutine that yields it goes on next frame.</summary>
    public class WWW
    {
        readonly byte[] bytes;
        public readonly string text = "";
        public readonly string error;

        public WWW(string url)
        {
            try
            {
                using (WebClient client = new WebClient()) bytes = client.DownloadData(url);
                text = Encoding.UTF8.GetString(bytes);
            }
            catch (WebException e)
            {
                error = e.Message;
            }
        }

        public Texture2D texture => Texture2D.FromPng(bytes);
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the size from a PNG's header; anything else gives no texture.</summary>
        internal static Texture2D FromPng(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24) return null;
            for (int i = 0; i < signature.Length; i++)
                if (data[i] != signature[i]) return null;
            return new Texture2D(BigEndian(data, 16), BigEndian(data, 20));
        }

        static int BigEndian(byte[] d, int at) => d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
    }

    public class Sprite : Object
    {
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
