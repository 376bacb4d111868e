// Stand-in for UnityEngine's rendering, animation, particles and audio (no output device: a source
// only keeps time), and for Resources, which reads Assets/Resources beside the build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Coordinates index the array directly, so an x past the width lands in another row and
        /// anything outside the array throws, unlike Unity, which clamps or repeats by the wrap
        /// mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// Does nothing here, unlike Unity, where it uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    /// <summary>Keeps the values set on it.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string property, float value) => values[property] = value;
        public void SetColor(string property, Color value) => values[property] = value;
        public void SetTexture(string property, Texture2D value) => values[property] = value;
        public float GetFloat(string property) => values.TryGetValue(property, out var v) ? (float)v : 0;
        public Color GetColor(string property) => values.TryGetValue(property, out var v) ? (Color)v : default;
        public Texture2D GetTexture(string property) => values.TryGetValue(property, out var v) ? (Texture2D)v : null;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Parameters are kept and readable back. A looping clip's event (functionName) is sent
    /// to the object every eventInterval seconds while the bool parameter eventWhile is on.</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public string eventWhile, functionName;
        public float eventInterval;
        float clipTime;

        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// A trigger here stays true until SetBool clears it; Unity resets a trigger once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v;

        void Update()
        {
            if (string.IsNullOrEmpty(functionName) || !GetBool(eventWhile))
            {
                clipTime = 0;
                return;
            }
            clipTime += Time.deltaTime;
            if (clipTime + 1e-4f < eventInterval) return;
            clipTime -= eventInterval;
            gameObject.SendMessage(functionName);
        }
    }

    /// <summary>Emits for duration seconds (or until stopped when it loops); its particles live
    /// startLifetime seconds more.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1, startLifetime = 1;
        public bool loop;
        float age, stoppedAt = -1;

        void Update()
        {
            age += Time.deltaTime;
            if (!loop && stoppedAt < 0 && age >= duration) stoppedAt = age;
        }

        IEnumerable<ParticleSystem> Family(bool withChildren) => withChildren
            ? Engine.Hierarchy(gameObject).SelectMany(g => g.GetComponents<ParticleSystem>())
            : new[] { this };

        public bool IsAlive(bool withChildren = true) =>
            Family(withChildren).Any(p => p.stoppedAt < 0 || p.age < p.stoppedAt + p.startLifetime);

        public void Stop(bool withChildren = true)
        {
            foreach (var p in Family(withChildren))
                if (p.stoppedAt < 0) p.stoppedAt = p.age;
        }
    }

    /// <summary>A .wav file: its name and its length from the header.</summary>
    public class AudioClip : Object
    {
        public float length { get; internal set; }

        internal static AudioClip FromWav(string file)
        {
            var bytes = File.ReadAllBytes(file);
            int byteRate = BitConverter.ToInt32(bytes, 28), at = 12, size = 0;
            while (at + 8 <= bytes.Length)
            {
                size = BitConverter.ToInt32(bytes, at + 4);
                if (bytes[at] == 'd' && bytes[at + 1] == 'a' && bytes[at + 2] == 't' && bytes[at + 3] == 'a') break;
                at += 8 + size;
            }
            return new AudioClip { length = (float)size / byteRate };
        }
    }

    /// <summary>A playing source stops when its clip ends unless it loops, or when its clip is
    /// replaced.</summary>
    public class AudioSource : Behaviour
    {
        AudioClip current;
        public float volume = 1;
        public bool loop, playOnAwake = true;
        public bool isPlaying { get; private set; }
        float time;

        public AudioClip clip
        {
            get => current;
            set
            {
                current = value;
                isPlaying = false;
            }
        }

        public void Play()
        {
            time = 0;
            isPlaying = clip != null;
        }

        public void Stop() => isPlaying = false;

        void Update()
        {
            if (!isPlaying) return;
            // An unloaded clip falls silent.
            if (current == null) isPlaying = false;
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else isPlaying = false;
        }
    }

    public static class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);
        /// <summary>
        /// Never raised in this stub; Unity raises it when the audio device or configuration
        /// changes.
        /// </summary>
        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;
    }

    public class AsyncOperation
    {
        internal readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        internal Action action;

        internal AsyncOperation(Action action = null)
        {
            this.action = action;
            Engine.operations.Add((this, Engine.frameCount));
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Reads Assets/Resources beside the build: prefabs and config assets as JSON, .png
    /// sprites and .wav clips. One asset per path until it is unloaded.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static string root = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var asset)) return asset;
            var file = Path.Combine(root, path);
            if (File.Exists(file + ".json")) asset = Serializer.LoadAsset(File.ReadAllText(file + ".json"));
            else if (File.Exists(file + ".png")) asset = new Sprite();
            else if (File.Exists(file + ".wav")) asset = AudioClip.FromWav(file + ".wav");
            else return null;
            asset.name = Path.GetFileName(path);
            return cache[path] = asset;
        }

        /// <summary>
        /// The asset is loaded at once, during the call, and only the request's completion waits
        /// for a later frame; Unity loads it in the background.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object =>
            new ResourceRequest { asset = Load<T>(path) };

        public static void UnloadAsset(Object asset)
        {
            foreach (var key in cache.Where(p => ReferenceEquals(p.Value, asset)).Select(p => p.Key).ToList()) cache.Remove(key);
            asset.destroyed = true;
        }
    }
}
