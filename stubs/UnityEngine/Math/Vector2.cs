// Stand-in for the engine's UnityEngine.Vector2 (the engine is not rebuilt here): engine math only.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds only a little of Unity's Vector2 math: it has no ==, no normalized property and no
    /// conversion to or from Vector3.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public float magnitude { get { return MathF.Sqrt(x * x + y * y); } }

        public void Normalize()
        {
            float mag = magnitude;
            this = mag > 1e-5f ? new Vector2(x / mag, y / mag) : zero;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static Vector2 operator *(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }
    }
}
