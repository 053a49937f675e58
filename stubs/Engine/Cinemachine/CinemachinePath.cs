// Stand-in for Cinemachine: a path through waypoints (in the path's local space, straight between them) and a dolly cart that moves along it each frame at its speed.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineSmoothPath : MonoBehaviour
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
        }

        public Waypoint[] m_Waypoints = new Waypoint[0];

        // The world position at a distance along the path, held at its ends.
        internal Vector3 PositionAtDistance(float distance)
        {
            if (m_Waypoints == null || m_Waypoints.Length == 0)
                return transform.position;
            Vector3 local = m_Waypoints[0].position;
            if (distance > 0f)
            {
                for (int i = 1; i < m_Waypoints.Length; i++)
                {
                    Vector3 a = m_Waypoints[i - 1].position, b = m_Waypoints[i].position;
                    float length = Vector3.Distance(a, b);
                    if (distance <= length && length > 0f)
                    {
                        local = Vector3.Lerp(a, b, distance / length);
                        distance = 0f;
                        break;
                    }
                    distance -= length;
                    local = b;
                }
            }
            return transform.TransformPoint(local);
        }

        internal float PathLength
        {
            get
            {
                float length = 0f;
                if (m_Waypoints != null)
                    for (int i = 1; i < m_Waypoints.Length; i++)
                        length += Vector3.Distance(m_Waypoints[i - 1].position, m_Waypoints[i].position);
                return length;
            }
        }
    }

    public class CinemachineDollyCart : MonoBehaviour
    {
        public CinemachineSmoothPath m_Path;
        public float m_Speed;
        // Distance along the path.
        internal float m_Position;

        void Update()
        {
            if (m_Path == null)
                return;
            m_Position = Mathf.Clamp(m_Position + m_Speed * Time.deltaTime, 0f, m_Path.PathLength);
            transform.position = m_Path.PositionAtDistance(m_Position);
        }
    }
}
