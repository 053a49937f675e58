// Stand-in for the Unity engine: Vector3Int, a 3D vector of ints.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector3Int : IEquatable<Vector3Int>, IFormattable
    {
        /// <summary>
        /// x, y and z are public fields in this stub, while Unity exposes them as properties over
        /// private fields, so code that passes a component by ref or out builds here but not
        /// against Unity.
        /// </summary>
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public Vector3Int(int x, int y) { this.x = x; this.y = y; this.z = 0; }


        public int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default: throw new IndexOutOfRangeException("Invalid Vector3Int index addressed: " + index + "!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector3Int index addressed: " + index + "!");
                }
            }
        }

        public static Vector3Int zero { get { return new Vector3Int(0, 0, 0); } }
        public static Vector3Int one { get { return new Vector3Int(1, 1, 1); } }
        public static Vector3Int up { get { return new Vector3Int(0, 1, 0); } }
        public static Vector3Int down { get { return new Vector3Int(0, -1, 0); } }
        public static Vector3Int left { get { return new Vector3Int(-1, 0, 0); } }
        public static Vector3Int right { get { return new Vector3Int(1, 0, 0); } }
        public static Vector3Int forward { get { return new Vector3Int(0, 0, 1); } }
        public static Vector3Int back { get { return new Vector3Int(0, 0, -1); } }

        public void Set(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public int sqrMagnitude { get { return x * x + y * y + z * z; } }
        public void Clamp(Vector3Int min, Vector3Int max)
        {
            x = Math.Min(max.x, Math.Max(min.x, x));
            y = Math.Min(max.y, Math.Max(min.y, y));
            z = Math.Min(max.z, Math.Max(min.z, z));
        }

        public static float Distance(Vector3Int a, Vector3Int b) { return (a - b).magnitude; }
        public static Vector3Int Min(Vector3Int lhs, Vector3Int rhs) { return new Vector3Int(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y), Math.Min(lhs.z, rhs.z)); }
        public static Vector3Int Max(Vector3Int lhs, Vector3Int rhs) { return new Vector3Int(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y), Math.Max(lhs.z, rhs.z)); }
        public static Vector3Int Scale(Vector3Int a, Vector3Int b) { return new Vector3Int(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3Int FloorToInt(Vector3 v) { return new Vector3Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z)); }
        public static Vector3Int CeilToInt(Vector3 v) { return new Vector3Int(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y), Mathf.CeilToInt(v.z)); }
        public static Vector3Int RoundToInt(Vector3 v) { return new Vector3Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z)); }

        public static implicit operator Vector3(Vector3Int v) { return new Vector3(v.x, v.y, v.z); }
        public static explicit operator Vector2Int(Vector3Int v) { return new Vector2Int(v.x, v.y); }

        public static Vector3Int operator -(Vector3Int v) { return new Vector3Int(-v.x, -v.y, -v.z); }
        public static Vector3Int operator +(Vector3Int a, Vector3Int b) { return new Vector3Int(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3Int operator -(Vector3Int a, Vector3Int b) { return new Vector3Int(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3Int operator *(Vector3Int a, Vector3Int b) { return new Vector3Int(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3Int operator *(int a, Vector3Int b) { return new Vector3Int(a * b.x, a * b.y, a * b.z); }
        public static Vector3Int operator *(Vector3Int a, int b) { return new Vector3Int(a.x * b, a.y * b, a.z * b); }
        public static Vector3Int operator /(Vector3Int a, int b) { return new Vector3Int(a.x / b, a.y / b, a.z / b); }
        public static bool operator ==(Vector3Int lhs, Vector3Int rhs) { return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z; }
        public static bool operator !=(Vector3Int lhs, Vector3Int rhs) { return !(lhs == rhs); }

        public override bool Equals(object other) { return other is Vector3Int v && Equals(v); }
        public bool Equals(Vector3Int other) { return this == other; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 4) ^ (z.GetHashCode() >> 4); }

        public override string ToString() { return ToString(null, null); }
        public string ToString(string format) { return ToString(format, null); }
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "(" + x.ToString(format, formatProvider) + ", " + y.ToString(format, formatProvider) + ", " + z.ToString(format, formatProvider) + ")";
        }
    }
}
