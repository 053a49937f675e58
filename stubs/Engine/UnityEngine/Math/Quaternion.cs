// Stand-in for the Unity engine: Quaternion, rotations with Unity's conventions (Euler applies Z, then X, then Y; degrees).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>, IFormattable
    {
        public const float kEpsilon = 1E-06f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public void Set(float newX, float newY, float newZ, float newW) { x = newX; y = newY; z = newZ; w = newW; }

        public Quaternion normalized { get { return Normalize(this); } }
        public void Normalize() { this = Normalize(this); }
        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float n = Dot(rotation, rotation);
            if (n < Mathf.Epsilon) return identity;
            return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f) return identity;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        // Rotates z degrees around Z, then x degrees around X, then y degrees around Y.
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
            float sx = (float)Math.Sin(hx), cx = (float)Math.Cos(hx);
            float sy = (float)Math.Sin(hy), cy = (float)Math.Cos(hy);
            float sz = (float)Math.Sin(hz), cz = (float)Math.Cos(hz);
            Quaternion qx = new Quaternion(sx, 0f, 0f, cx);
            Quaternion qy = new Quaternion(0f, sy, 0f, cy);
            Quaternion qz = new Quaternion(0f, 0f, sz, cz);
            return qy * qx * qz;
        }
        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        // Each angle in 0..360.
        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalize(this);
                float m01 = 2f * (q.x * q.y - q.w * q.z);
                float m02 = 2f * (q.x * q.z + q.w * q.y);
                float m10 = 2f * (q.x * q.y + q.w * q.z);
                float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
                float m12 = 2f * (q.y * q.z - q.w * q.x);
                float m20 = 2f * (q.x * q.z - q.w * q.y);
                float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
                float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
                float ex, ey, ez;
                float sx = Mathf.Clamp(-m12, -1f, 1f);
                if (Math.Abs(sx) < 0.99999f)
                {
                    ex = (float)Math.Asin(sx);
                    ey = (float)Math.Atan2(m02, m22);
                    ez = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    ex = sx > 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
                    ey = (float)Math.Atan2(-m20, m00);
                    ez = 0f;
                }
                return new Vector3(To360(ex * Mathf.Rad2Deg), To360(ey * Mathf.Rad2Deg), To360(ez * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        static float To360(float degrees)
        {
            float r = degrees % 360f;
            if (r < 0f) r += 360f;
            if (r >= 360f) r -= 360f;
            return r;
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            // A zero forward gives identity silently here; Unity also gives identity but logs that
            // the look rotation viewing vector is zero.
            if (f.sqrMagnitude == 0f) return identity;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1E-10f) return FromToRotation(Vector3.forward, f);
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        // Rotation whose matrix has the given columns (orthonormal).
        internal static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
        {
            float m00 = c0.x, m10 = c0.y, m20 = c0.z;
            float m01 = c1.x, m11 = c1.y, m21 = c1.z;
            float m02 = c2.x, m12 = c2.y, m22 = c2.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 a = fromDirection.normalized, b = toDirection.normalized;
            if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f) return identity;
            float d = Vector3.Dot(a, b);
            if (d < -0.999999f)
            {
                // Half a turn about the axis across a nearest the world's up (a direction on the
                // floor turned round stays upright), or nearest x for an upright a.
                Vector3 axis = Vector3.ProjectOnPlane(Math.Abs(a.y) < 0.9f ? Vector3.up : Vector3.right, a).normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            Vector3 c = Vector3.Cross(a, b);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
        }

        // Degrees between two rotations.
        public static float Angle(Quaternion a, Quaternion b)
        {
            float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return d > 1f - kEpsilon ? 0f : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Only the unclamped form is in this stub; Unity also has Slerp, which clamps t to 0..1
        /// first.
        /// </summary>
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a);
            b = Normalize(b);
            float d = Dot(a, b);
            if (d < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                d = -d;
            }
            if (d > 0.9995f) return LerpUnclamped(a, b, t);
            double theta = Math.Acos(d);
            double sinTheta = Math.Sin(theta);
            float wa = (float)(Math.Sin((1 - t) * theta) / sinTheta);
            float wb = (float)(Math.Sin(t * theta) / sinTheta);
            return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
        }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
            float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
            float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
            float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1f - kEpsilon; }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
        /// <summary>
        /// Components are compared with ==, so two quaternions holding NaN are unequal here, unlike
        /// Unity, which compares them with float.Equals and finds them equal.
        /// </summary>
        public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

        public override string ToString() { return ToString(null, null); }
        public string ToString(string format) { return ToString(format, null); }
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F5";
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "(" + x.ToString(format, formatProvider) + ", " + y.ToString(format, formatProvider) + ", "
                + z.ToString(format, formatProvider) + ", " + w.ToString(format, formatProvider) + ")";
        }
    }
}
