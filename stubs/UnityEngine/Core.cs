// A plain stand-in for the Unity engine, which can't be had here: math, time, input, the
// application and the Android bridge, with only the members that src/ calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360;
            float s = (float)Math.Sin(half);
            float length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            return new Quaternion(axis.x / length * s, axis.y / length * s, axis.z / length * s, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
    }

    /// <summary>A frame is 1/30 s of game time; realtimeSinceStartup moves with it.</summary>
    public static class Time
    {
        public static float deltaTime = 1f / 30;
        public static float time;
        public static float realtimeSinceStartup;
    }

    public enum KeyCode { None, Backspace }

    /// <summary>The pointer and keys as the host set them for this frame.</summary>
    public static class Input
    {
        internal static bool down, held, up;
        internal static KeyCode key;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode code) { return code != KeyCode.None && key == code; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum RuntimePlatform { Android }

    public static class Application
    {
        public static string persistentDataPath;
        public static string dataPath;
        public static int targetFrameRate;
        /// <summary>
        /// This always reports Android, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }

        /// <summary>The renderer is not rebuilt: the PNG holds a blank frame of the screen's size.</summary>
        public static void CaptureScreenshot(string filename, int superSize = 0)
        {
            // superSize is ignored here. In Unity, a value above 1 multiplies the screenshot's
            // resolution.
            Texture2D screen = new Texture2D(Screen.width, Screen.height);
            screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), screen.EncodeToPNG());
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields here, whereas Unity's Screen.width and Screen.height
        /// are read-only and follow the real screen.
        /// </summary>
        public static int width = 1536;
        public static int height = 2048;
    }

    public static class Resources
    {
        /// <summary>
        /// This does nothing here. Unity unloads unreferenced assets and returns an operation to
        /// wait on.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>There is no Android app here: the activity prints each call and keeps it in Calls.</summary>
    public class AndroidJavaObject
    {
        public static readonly List<string> Calls = new List<string>();

        public void Call(string methodName, params object[] args)
        {
            string call = methodName + "(" + string.Join(", ", args.Select(a => a ?? "null")) + ")";
            Calls.Add(call);
            Console.WriteLine("Android: " + call);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        /// <summary>
        /// The field name is ignored and a fresh object is returned, unlike Unity, which reads the
        /// Java class's static field.
        /// </summary>
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame or host event, with the builder the host registered.</summary>
        public static void LoadScene(int sceneBuildIndex) { Player.RequestScene(sceneBuildIndex); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine.Analytics
{
    public static class Analytics { }
}
