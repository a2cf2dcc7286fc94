// Stand-in for the Unity engine, not Unity's code: math, time, input, screen and application.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 0f ? this * (1f / magnitude) : this;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.x * f, a.y * f);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0f ? this * (1f / magnitude) : this;
        public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        /// <summary>
        /// For negative t this gives values below zero, unlike Unity, which stays between 0 and
        /// length: PingPong(-0.5, 1) is -0.5 here but 0.5 in Unity.
        /// </summary>
        public static float PingPong(float t, float length) => length - Math.Abs(t % (2f * length) - length);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        internal const float frameStep = 1f / 60f;
        public static float deltaTime, time, timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { Escape, Pause, Menu }

    // The host sets a click or a key for one frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool click;
        static KeyCode? key;
        internal static bool overUI;

        /// <summary>
        /// Only the left button, and only in the frame the host clicks; Unity also reports buttons
        /// 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && click;
        public static bool GetKeyDown(KeyCode k) => key == k;
        public static void Click(float x, float y, bool onUI)
        {
            mousePosition = new Vector3(x, y, 0f);
            click = true;
            overUI = onUI;
        }
        public static void Press(KeyCode k) => key = k;
        internal static void Clear()
        {
            click = overUI = false;
            key = null;
        }
    }

    public static class Screen
    {
        public static int width = 480, height = 800;
    }

    public static class Application
    {
        public static readonly bool isWebPlayer = false;
        public static string persistentDataPath = ".";
        public static bool quitRequested;
        public static void LoadLevel(string name) => Host.Load(name, false);
        /// <summary>
        /// Returns nothing and loads like LoadLevel, unlike Unity, which returns an AsyncOperation.
        /// </summary>
        public static void LoadLevelAsync(string name) => Host.Load(name, false);
        public static void LoadLevelAdditive(string name) => Host.Load(name, true);
        public static void Quit() => quitRequested = true;
    }
}
