// Engine stand-in: time, saved settings, audio, animation, camera, 2D triggers and the inspector
// attributes of the Unity engine, as far as the game's scripts call them. Not the engine; the
// players (Animator, ParticleSystem) only keep what was last set on them, and an Animation only
// times its clip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 with no setter here. Unity uses the same default but lets it be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale = 1;
    }

    /// <summary>
    /// Ints kept in a plain text file, one "key=value" a line, written on every SetInt.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ant-rhythm-game", "prefs.playerprefs");

        static Dictionary<string, int> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, int>();
            return File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Load().TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// Only raises quitRequested, which Program's read loop checks, whereas Unity's Quit closes
        /// the running player.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public class Camera : Behaviour
    {
        public float aspect = 9f / 16f;
        public float orthographicSize = 5f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Canvas : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public class Animator : Behaviour
    {
        // Runtime state: a clone starts with its own.
        [NonSerialized] public Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] public HashSet<string> triggers = new HashSet<string>();
        public float normalizedTime;

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void ForceStateNormalizedTime(float time) => normalizedTime = time;

        public void Rebind()
        {
            parameters.Clear();
            triggers.Clear();
        }
    }

    /// <summary>
    /// With a clip, playing ends once the clip's length of scaled time has passed; without one it
    /// plays until stopped.
    /// </summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        bool playing;
        float startedAt;

        public bool isPlaying => playing && (clip == null || Host.scaledTime - startedAt < clip.length);

        public void Play()
        {
            playing = true;
            startedAt = Host.scaledTime;
        }

        public void Stop() => playing = false;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always true here without loading anything, whereas Unity loads the clip's data and
        /// reports whether that worked.
        /// </summary>
        public bool LoadAudioData() => true;
    }

    /// <summary>
    /// A playing source advances 44100 samples a real second, whatever the time scale.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        [NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
        double samples;

        bool playing;
        bool paused;

        /// <summary>
        /// False while paused.
        /// </summary>
        public bool isPlaying => playing && !paused;

        public int timeSamples
        {
            get => (int)samples;
            set => samples = value;
        }

        internal void Advance(float seconds)
        {
            if (isPlaying)
                samples += seconds * 44100.0;
        }

        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Pause() => paused = true;
        public void UnPause() => paused = false;

        public void Stop()
        {
            playing = false;
            paused = false;
            samples = 0;
        }

        /// <summary>
        /// Only records the clip for TakeSounds and ignores volume, whereas Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual bool Overlaps(Collider2D other) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal override bool Overlaps(Collider2D other)
        {
            if (!(other is BoxCollider2D box))
                return false;
            Vector2 a = (Vector2)transform.position + offset;
            Vector2 b = (Vector2)box.transform.position + box.offset;
            return Mathf.Abs(a.x - b.x) < (size.x + box.size.x) / 2 && Mathf.Abs(a.y - b.y) < (size.y + box.size.y) / 2;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }
}
