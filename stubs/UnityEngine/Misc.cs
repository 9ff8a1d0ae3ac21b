// Stand-in for the rest of the engine (UnityEngine) that the game's scripts call: time, saved
// ints, logging, keys, settings that only hold their value, audio, sprites, the camera, particles,
// the web form request (kept for the host, no network) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in this dictionary only for the run, while Unity's PlayerPrefs keep them on
        /// disk between runs.
        /// </summary>
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        internal static void DeleteAll() => ints.Clear();
    }

    public static class Debug
    {
        /// <summary>
        /// Messages are dropped here, where Unity prints them to the console; LogException collects
        /// the exception instead of printing it.
        /// </summary>
        public static void Log(object message) { }
        internal static void LogException(Exception exception) => Engine.exceptions.Add(exception);
    }

    public enum KeyCode { None, Return, Escape }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static void Press(KeyCode key) => pressed.Add(key);
        internal static void BeginFrame() { down.UnionWith(pressed); pressed.Clear(); }
        internal static void EndFrame() => down.Clear();
        internal static void Clear() { pressed.Clear(); down.Clear(); }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class Handheld
    {
        /// <summary>
        /// This does nothing, where Unity vibrates the device.
        /// </summary>
        public static void Vibrate() { }
    }

    /// <summary>A blank placeholder sprite.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    /// <summary>A blank placeholder clip of a given length.</summary>
    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1;
    }

    /// <summary>Plays nothing; while playing, its time runs on unscaled frames (paused with the listener).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float time;
        public bool isPlaying { get; private set; }

        /// <summary>Host side: the clips given to PlayOneShot, in order.</summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();

        public void Play() { isPlaying = true; time = 0; }
        public void Stop() => isPlaying = false;
        /// <summary>
        /// volumeScale is ignored and the clip is only recorded.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => OneShots.Add(clip);
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SpriteMask : Behaviour
    {
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Camera : Behaviour
    {
        public static Camera main =>
            Engine.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera") && Engine.IsLive(c.gameObject));
    }

    public class WWWForm
    {
        private readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) =>
            fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? string.Empty));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    /// <summary>No network here: the request is kept in Host.Requests and is done on the next frame.</summary>
    public class WWW : CustomYieldInstruction
    {
        private readonly int frame;

        public WWW(string url, byte[] postData)
        {
            frame = Engine.frame;
            Host.Requests.Add((url, postData == null ? null : Encoding.UTF8.GetString(postData)));
        }

        public bool isDone => Engine.frame > frame;
        public override bool keepWaiting => !isDone;
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
