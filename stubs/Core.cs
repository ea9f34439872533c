// Stand-in for Unity (UnityEngine core, rendering and audio): time, the console, the inspector's
// attributes, the camera's top-down projection, and renderer, shader, texture, light, particle and
// audio types that keep what is set on them and draw or sound nothing. Only what the project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Read-only and fixed at 0.02 in this stub, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public static void Quit() => Engine.Quit();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public class Camera : Behaviour
    {
        private const int PixelsPerUnit = 36;
        private const int Width = 1920;
        private const int Height = 1080;

        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// A camera looking straight down: world x to the right, world z up the screen.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            // Unlike Unity, this assumes a 1920 by 1080 screen at 36 pixels per unit and ignores
            // the camera's rotation and projection. A point 1 unit along x and 2 along z from the
            // camera maps to (996, 612).
            return new Vector3(Width / 2f + offset.x * PixelsPerUnit, Height / 2f + offset.z * PixelsPerUnit, -offset.y);
        }
    }

    public class Material : Object
    {
        public Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string property, float value) => floats[property] = value;
        public void SetInt(string property, int value) => floats[property] = value;
        public void SetBuffer(string property, ComputeBuffer buffer) { }
        public void SetPass(int pass) { }

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }
    }

    public static class Shader
    {
        public static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static void SetGlobalInteger(string name, int value) => globals[name] = value;
        public static void SetGlobalVector(string name, Vector3 value) => globals[name] = value;
    }

    public class ComputeShader : Object
    {
        private List<string> _kernels = new List<string>();

        public int FindKernel(string name)
        {
            // Any name gets an index, handed out in the order names are first asked for, unlike
            // Unity, which looks the kernel up in the compiled shader and fails for an unknown
            // name.
            if (!_kernels.Contains(name)) _kernels.Add(name);
            return _kernels.IndexOf(name);
        }

        public void SetFloat(string name, float value) { }
        public void SetVector(string name, Vector3 value) { }
        public void SetBuffer(int kernel, string name, ComputeBuffer buffer) { }
        /// <summary>
        /// Runs nothing in this stub, unlike Unity, which runs the kernel on the GPU.
        /// </summary>
        public void Dispatch(int kernel, int x, int y, int z) { }

        internal override Object CloneAsset()
        {
            var copy = (ComputeShader)base.CloneAsset();
            copy._kernels = new List<string>(_kernels);
            return copy;
        }
    }

    public class ComputeBuffer
    {
        public ComputeBuffer(int count, int stride) { }

        public void SetData(Array data) { }
        public void Release() { }
    }

    public enum MeshTopology
    {
        Points
    }

    public static class Graphics
    {
        public static void DrawProceduralNow(MeshTopology topology, int vertexCount, int instanceCount) { }
    }

    public class Texture2D : Object
    {
        public readonly int width;
        public readonly int height;
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        private Color Pixel(int x, int y)
        {
            x = ((x % width) + width) % width;
            y = ((y % height) + height) % height;
            return pixels[y * width + x];
        }

        /// <summary>
        /// Samples between the four nearest pixels; coordinates repeat outside 0 to 1.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            return Pixel(x0, y0) * ((1 - fx) * (1 - fy)) + Pixel(x0 + 1, y0) * (fx * (1 - fy))
                   + Pixel(x0, y0 + 1) * ((1 - fx) * fy) + Pixel(x0 + 1, y0 + 1) * (fx * fy);
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
    }

    public class Light : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        public float startLifetime = 1f;
        public float duration = 1f;
        public bool isPlaying;

        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;

        /// <summary>
        /// Writes through to its particle system, as Unity's module does.
        /// </summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public float startSize { get => _system.startSize; set => _system.startSize = value; }
            public float startLifetime { get => _system.startLifetime; set => _system.startLifetime = value; }
            public float duration { get => _system.duration; set => _system.duration = value; }
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Plays nothing: it prints the clip's name.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("[sound] " + clip.name);
    }
}
