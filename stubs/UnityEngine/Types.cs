// Stands in for Unity's value types, input, time and log, with the members that GameController and examples/Play use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 down => new Vector2(0, -1);
        public float sqrMagnitude => x * x + y * y;

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        A, D, S, W, Space
    }

    public enum TouchPhase
    {
        Moved, Ended
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Queue<Touch> touches = new Queue<Touch>();
        static Touch? touch;

        /// <summary>
        /// Only stored: nothing reads it, so setting it changes no input, unlike Unity, where it
        /// makes touches raise mouse events.
        /// </summary>
        public static bool simulateMouseWithTouches { get; set; }
        public static int touchCount => touch == null ? 0 : 1;

        // True only in the frame in which the key went down.
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>
        /// The index is ignored and at most one touch exists per frame, unlike Unity, which keeps
        /// one touch per finger.
        /// </summary>
        public static Touch GetTouch(int index) => touch.Value;

        // The key goes down in the next frame.
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        // Each touch added is the finger's state in one of the coming frames, in turn.
        public static void AddTouch(Touch state) => touches.Enqueue(state);

        internal static void BeginFrame() => touch = touches.Count > 0 ? touches.Dequeue() : null;

        internal static void EndFrame() => keysDown.Clear();
    }
}
