// Stand-in for Unity's engine, not Unity: the math types and functions that the scripts call.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int RoundToInt(float f) => (int) Math.Round(f);
        public static int CeilToInt(float f) => (int) Math.Ceiling(f);
        public static int FloorToInt(float f) => (int) Math.Floor(f);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => (float) Math.Sqrt(x * x + y * y);

        /// <summary>The unsigned angle in degrees between the two directions.</summary>
        public static float Angle(Vector2 from, Vector2 to)
        {
            var lengths = from.magnitude * to.magnitude;
            return lengths == 0 ? 0 : (float) (Math.Acos(Math.Clamp((from.x * to.x + from.y * to.y) / lengths, -1, 1)) * 180 / Math.PI);
        }

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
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

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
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
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        /// <summary>Grows the box (on x and y) to hold the other one.</summary>
        public void Encapsulate(Bounds bounds)
        {
            float left = Math.Min(center.x - size.x / 2, bounds.center.x - bounds.size.x / 2);
            float right = Math.Max(center.x + size.x / 2, bounds.center.x + bounds.size.x / 2);
            float bottom = Math.Min(center.y - size.y / 2, bounds.center.y - bounds.size.y / 2);
            float top = Math.Max(center.y + size.y / 2, bounds.center.y + bounds.size.y / 2);
            center = new Vector3((left + right) / 2, (bottom + top) / 2, center.z);
            size = new Vector3(right - left, top - bottom, size.z);
        }
    }
}
