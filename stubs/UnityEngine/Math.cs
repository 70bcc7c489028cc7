// Plain stand-in for the Unity engine, not the engine: vectors, a 4x4 matrix, an axis-aligned box
// and the float helpers that src/ calls, with the real math behind them.
using System;
using System.Linq;

namespace UnityEngine
{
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

        public float this[int index]
        {
            get => index switch { 0 => x, 1 => y, 2 => z, _ => throw new IndexOutOfRangeException() };
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;

        /// <summary>
        /// A vector too short to have a direction normalizes to zero.
        /// </summary>
        public Vector3 normalized
        {
            get
            {
                float length = MathF.Sqrt(sqrMagnitude);
                return length > 1e-5f ? this / length : default;
            }
        }

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        /// <summary>
        /// Exact comparison of each component; Unity's == instead counts vectors as equal when the
        /// squared length of their difference is below about 1e-10.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public int this[int index]
        {
            get => index switch { 0 => x, 1 => y, 2 => z, _ => throw new IndexOutOfRangeException() };
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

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

        public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
    }

    /// <summary>
    /// Row-major: m[row, column].
    /// </summary>
    public struct Matrix4x4
    {
        /// <summary>
        /// Only Translate fills the array; a default Matrix4x4 holds none, so multiplying it
        /// throws, where Unity's default is an all-zero matrix.
        /// </summary>
        float[,] m;

        public static Matrix4x4 Translate(Vector3 vector)
        {
            var result = new Matrix4x4 { m = new float[4, 4] };
            for (int i = 0; i < 4; i++) result.m[i, i] = 1f;
            for (int i = 0; i < 3; i++) result.m[i, 3] = vector[i];
            return result;
        }

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
        {
            float Row(int r) => lhs.m[r, 0] * v.x + lhs.m[r, 1] * v.y + lhs.m[r, 2] * v.z + lhs.m[r, 3] * v.w;
            return new Vector4(Row(0), Row(1), Row(2), Row(3));
        }
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        public Vector3 min => center - size / 2f;
        public Vector3 max => center + size / 2f;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            size = max - min;
            center = min + size / 2f;
        }

        /// <summary>
        /// Boxes that only touch count as intersecting.
        /// </summary>
        public bool Intersects(Bounds other) =>
            min.x <= other.max.x && max.x >= other.min.x &&
            min.y <= other.max.y && max.y >= other.min.y &&
            min.z <= other.max.z && max.z >= other.min.z;
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        /// <summary>
        /// Halves round to the even neighbour, as Math.Round does.
        /// </summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        /// <summary>
        /// Where value lies between a and b, clamped to 0..1; 0 when a equals b.
        /// </summary>
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>
        /// With no values Min and Max throw, from LINQ on an empty sequence; Unity's params
        /// overloads return 0 instead.
        /// </summary>
        public static float Min(params float[] values) => values.Min();
        public static float Max(params float[] values) => values.Max();
        public static int Min(int a, int b) => a < b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
    }
}
