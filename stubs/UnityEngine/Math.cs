// Stands in for Unity's math and value types (UnityEngine.Vector2/3/4, Quaternion, Color, Rect, Mathf).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D vector, as Unity's Vector2.
    /// </summary>
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;

        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0, 0);

        public bool Equals(Vector2 other) => this == other;

        public override bool Equals(object obj) => obj is Vector2 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(x, y);

        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    /// <summary>
    /// A 3D vector, as Unity's Vector3.
    /// </summary>
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
            : this(x, y, 0)
        {
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        /// <summary>
        /// Interpolates from a to b, with t clamped to [0, 1].
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public bool Equals(Vector3 other) => this == other;

        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    /// <summary>
    /// A 4D vector, as Unity's Vector4 (shader parameters).
    /// </summary>
    [Serializable]
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
    }

    /// <summary>
    /// A rotation, as Unity's Quaternion; only stored and passed on.
    /// </summary>
    [Serializable]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
    }

    /// <summary>
    /// An RGBA colour with components in [0, 1], as Unity's Color.
    /// </summary>
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b)
            : this(r, g, b, 1)
        {
        }

        public static Color white => new Color(1, 1, 1, 1);

        /// <summary>
        /// Interpolates from a to b, with t clamped to [0, 1].
        /// </summary>
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static bool operator ==(Color a, Color b) => a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;

        public static bool operator !=(Color a, Color b) => !(a == b);

        public bool Equals(Color other) => this == other;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    /// <summary>
    /// An axis-aligned rectangle given by position and size, as Unity's Rect.
    /// </summary>
    [Serializable]
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        public float x { get => _x; set => _x = value; }

        public float y { get => _y; set => _y = value; }

        public float width { get => _width; set => _width = value; }

        public float height { get => _height; set => _height = value; }

        public float xMin => _x;

        public float yMin => _y;

        public float xMax => _x + _width;

        public float yMax => _y + _height;

        public Vector2 position
        {
            get => new Vector2(_x, _y);
            set
            {
                _x = value.x;
                _y = value.y;
            }
        }

        public Vector2 size
        {
            get => new Vector2(_width, _height);
            set
            {
                _width = value.x;
                _height = value.y;
            }
        }

        /// <summary>
        /// True when the point lies inside (min edges included, max edges excluded).
        /// </summary>
        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public override string ToString() => $"(x:{_x:F2}, y:{_y:F2}, width:{_width:F2}, height:{_height:F2})";
    }

    /// <summary>
    /// Float math helpers, as Unity's Mathf.
    /// </summary>
    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static int Abs(int value) => Math.Abs(value);

        public static float Min(float a, float b) => a < b ? a : b;

        public static int Min(int a, int b) => a < b ? a : b;

        public static float Max(float a, float b) => a > b ? a : b;

        public static int Max(int a, int b) => a > b ? a : b;

        public static float Pow(float f, float p) => (float)Math.Pow(f, p);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0, 1);

        /// <summary>
        /// Interpolates from a to b, with t clamped to [0, 1].
        /// </summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>
        /// Moves current towards target by at most maxDelta, never past the target.
        /// </summary>
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }

            return current + Math.Sign(target - current) * maxDelta;
        }

        /// <summary>
        /// Rounds to the nearest integer; halves go to the even neighbour, as in Unity.
        /// </summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        /// <summary>
        /// Compares two floats with a tolerance relative to their size, as Unity does.
        /// </summary>
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
        }
    }
}
