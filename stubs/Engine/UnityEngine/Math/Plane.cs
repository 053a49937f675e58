// Stand-in for the Unity engine: Plane, the points p with Dot(normal, p) + distance = 0.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Plane : IFormattable
    {
        [SerializeField] Vector3 m_Normal;
        [SerializeField] float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }
        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = inNormal.normalized;
            m_Distance = d;
        }
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Plane flipped { get { return new Plane(-m_Normal, -m_Distance); } }

        public void Translate(Vector3 translation) { m_Distance += Vector3.Dot(m_Normal, translation); }
        public static Plane Translate(Plane plane, Vector3 translation)
        {
            return new Plane(plane.m_Normal, plane.m_Distance + Vector3.Dot(plane.m_Normal, translation));
        }

        /// <summary>
        /// This stub lacks Unity's GetSide, SameSide and ClosestPointOnPlane, which Unity builds on
        /// this signed distance.
        /// </summary>
        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(m_Normal, point) + m_Distance; }

        // enter: distance along the ray to the plane; false when parallel or behind the origin
        // (enter then negative for a plane behind, 0 when parallel).
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString() { return ToString(null, null); }
        public string ToString(string format) { return ToString(format, null); }
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "(normal:" + m_Normal.ToString(format, formatProvider) + ", distance:" + m_Distance.ToString(format, formatProvider) + ")";
        }
    }
}
