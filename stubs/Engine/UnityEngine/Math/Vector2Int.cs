// Stand-in for the Unity engine: Vector2Int, a 2D vector of ints.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2Int : IEquatable<Vector2Int>, IFormattable
    {
        /// <summary>
        /// Here x and y are public fields, while Unity exposes them as properties over private
        /// fields, so code that passes them by ref compiles only against this stub.
        /// </summary>
        public int x;
        public int y;

        public Vector2Int(int x, int y) { this.x = x; this.y = y; }


        public int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    default: throw new IndexOutOfRangeException("Invalid Vector2Int index addressed: " + index + "!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector2Int index addressed: " + index + "!");
                }
            }
        }

        public static Vector2Int zero { get { return new Vector2Int(0, 0); } }
        public static Vector2Int one { get { return new Vector2Int(1, 1); } }
        public static Vector2Int up { get { return new Vector2Int(0, 1); } }
        public static Vector2Int down { get { return new Vector2Int(0, -1); } }
        public static Vector2Int left { get { return new Vector2Int(-1, 0); } }
        public static Vector2Int right { get { return new Vector2Int(1, 0); } }

        public void Set(int x, int y) { this.x = x; this.y = y; }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public int sqrMagnitude { get { return x * x + y * y; } }
        public void Clamp(Vector2Int min, Vector2Int max)
        {
            x = Math.Min(max.x, Math.Max(min.x, x));
            y = Math.Min(max.y, Math.Max(min.y, y));
        }

        public static float Distance(Vector2Int a, Vector2Int b) { return (a - b).magnitude; }
        public static Vector2Int Min(Vector2Int lhs, Vector2Int rhs) { return new Vector2Int(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y)); }
        public static Vector2Int Max(Vector2Int lhs, Vector2Int rhs) { return new Vector2Int(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y)); }
        public static Vector2Int Scale(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x * b.x, a.y * b.y); }
        public static Vector2Int FloorToInt(Vector2 v) { return new Vector2Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y)); }
        public static Vector2Int CeilToInt(Vector2 v) { return new Vector2Int(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y)); }
        public static Vector2Int RoundToInt(Vector2 v) { return new Vector2Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)); }

        public static implicit operator Vector2(Vector2Int v) { return new Vector2(v.x, v.y); }
        public static explicit operator Vector3Int(Vector2Int v) { return new Vector3Int(v.x, v.y, 0); }

        public static Vector2Int operator -(Vector2Int v) { return new Vector2Int(-v.x, -v.y); }
        public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
        public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }
        public static Vector2Int operator *(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x * b.x, a.y * b.y); }
        public static Vector2Int operator *(int a, Vector2Int b) { return new Vector2Int(a * b.x, a * b.y); }
        public static Vector2Int operator *(Vector2Int a, int b) { return new Vector2Int(a.x * b, a.y * b); }
        public static Vector2Int operator /(Vector2Int a, int b) { return new Vector2Int(a.x / b, a.y / b); }
        public static bool operator ==(Vector2Int lhs, Vector2Int rhs) { return lhs.x == rhs.x && lhs.y == rhs.y; }
        public static bool operator !=(Vector2Int lhs, Vector2Int rhs) { return !(lhs == rhs); }

        public override bool Equals(object other) { return other is Vector2Int v && Equals(v); }
        public bool Equals(Vector2Int other) { return this == other; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

        public override string ToString() { return ToString(null, null); }
        public string ToString(string format) { return ToString(format, null); }
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "(" + x.ToString(format, formatProvider) + ", " + y.ToString(format, formatProvider) + ")";
        }
    }
}
