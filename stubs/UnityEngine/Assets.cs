// A stand-in for the Unity engine's assets, audio, time, screen, random and player preferences. Textures
// load from PNG files under Resources/ beside the program; no sound is made and no pixel is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 }
    public enum TextureWrapMode { Clamp }
    public enum FilterMode { Bilinear }
    public enum SpriteMeshType { FullRect }
    public enum TextAnchor { MiddleLeft, MiddleCenter, MiddleRight }
    public enum FontStyle { Italic }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        /// <summary>There is no renderer and nothing reads pixels back, so the pixels are not kept.</summary>
        public void SetPixels32(Color32[] colors) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) =>
            new() { texture = texture };
    }

    public sealed class Font : Object { }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, samples = lengthSamples, frequency = frequency };
        /// <summary>No sound is made and nothing reads samples back, so they are not kept.</summary>
        public bool SetData(float[] samples, int offsetSamples) => true;
    }

    /// <summary>Keeps the playing state a real source would have; no sound is made.</summary>
    public sealed class AudioSource : Behaviour
    {
        private bool paused;
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public float volume { get; set; } = 1;
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public int timeSamples { get; set; }
        public int priority { get; set; } = 128;
        public void Play() { isPlaying = clip; paused = false; }
        public void Stop() => isPlaying = paused = false;
        public void Pause() { paused = isPlaying; isPlaying = false; }
        public void UnPause() { if (paused) isPlaying = true; paused = false; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
    }

    public static class Resources
    {
        /// <summary>Texture2D reads Resources/&lt;path&gt;.png beside the program; anything else is not there.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Texture2D)) return null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file)) return null;
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(file)) if (stream.Read(header, 0, 24) < 24) return null;
            // The IHDR chunk follows the 8-byte signature: width and height are big-endian at 16 and 20.
            int Read(int at) => header[at] << 24 | header[at + 1] << 16 | header[at + 2] << 8 | header[at + 3];
            return new Texture2D(Read(16), Read(20), TextureFormat.RGBA32, false) { name = Path.GetFileName(path) } as T;
        }
        public static T GetBuiltinResource<T>(string path) where T : Object =>
            typeof(T) == typeof(Font) ? new Font { name = path } as T : null;
    }

    /// <summary>Kept in memory, written to a file in the user's application-data folder by Save, and read back at first use.</summary>
    public static class PlayerPrefs
    {
        private static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UnityEngineStandIn", "PlayerPrefs.txt");
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                        if (line.Split('\t') is { Length: 2 } pair) values[pair[0]] = pair[1];
                return values;
            }
        }

        /// <summary>Points the preferences at another file and forgets what was read; for tests.</summary>
        internal static void UseFile(string path) { file = path; values = null; }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : 0;
        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var lines = new List<string>();
            foreach (var pair in Values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(file, lines);
        }
    }

    public static class Time
    {
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        internal static int frameCount { get; private set; }
        internal static void Advance(float deltaTime) { unscaledDeltaTime = deltaTime; unscaledTime += deltaTime; frameCount++; }
    }

    public static class Screen
    {
        internal const int width = 1280, height = 720;
        public static bool fullScreen { get; set; }
    }

    public static class Random
    {
        internal static System.Random Generator = new();
        public static float value => (float)Generator.NextDouble();
    }
}
