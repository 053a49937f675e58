// Stand-in for the Unity engine: Bounds, an axis-aligned box from a centre and extents.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// This stub lacks Bounds members that Unity has, among them Intersects(Bounds), ClosestPoint
    /// and SqrDistance.
    /// </summary>
    [Serializable]
    public struct Bounds : IEquatable<Bounds>, IFormattable
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.m_Center - bounds.m_Extents);
            Encapsulate(bounds.m_Center + bounds.m_Extents);
        }
        public void Expand(float amount)
        {
            amount *= 0.5f;
            m_Extents += new Vector3(amount, amount, amount);
        }
        public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool IntersectRay(Ray ray)
        {
            float distance;
            return IntersectRay(ray, out distance);
        }
        // Slab test; distance is where the ray enters (0 when it starts inside, negative never).
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                }
                else
                {
                    float t1 = (lo[i] - o[i]) / d[i];
                    float t2 = (hi[i] - o[i]) / d[i];
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tMin) tMin = t1;
                    if (t2 < tMax) tMax = t2;
                }
            }
            if (tMax < 0f || tMin > tMax)
            {
                distance = 0f;
                return false;
            }
            distance = tMin < 0f ? 0f : tMin;
            return true;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.center == rhs.center && lhs.extents == rhs.extents; }
        public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

        public override bool Equals(object other) { return other is Bounds b && Equals(b); }
        public bool Equals(Bounds other) { return center.Equals(other.center) && extents.Equals(other.extents); }
        public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }

        public override string ToString() { return ToString(null, null); }
        public string ToString(string format) { return ToString(format, null); }
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "Center: " + m_Center.ToString(format, formatProvider) + ", Extents: " + m_Extents.ToString(format, formatProvider);
        }
    }
}
