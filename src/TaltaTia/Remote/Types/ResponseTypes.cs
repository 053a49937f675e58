/*
 * Serializable response shapes. One is an email-uniqueness reply read as payload.auth.isUnique,
 * with status strings. The other is metadata for a point or curve with a position and its
 * connections.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class EmailExistsResponse : AbstractResponse
    {
        public EmailExistsPayload payload;

        [Serializable]
        public class EmailExistsPayload
        {
            public AuthInfo auth;

            [Serializable]
            public class AuthInfo
            {
                public bool isUnique;
                public string[] status;
            }
        }
    }

    [Serializable]
    public class DORRATECMeta
    {
        public string type; //Point, Curve, FriendlyCurve, VerticalCurve
        public float[] position;
        /// <summary>
        /// This count is stored separately from connections, and nothing here keeps it equal to
        /// connections.Length.
        /// </summary>
        public int numConnections;
        public Connection[] connections;

        [Serializable]
        public class Connection
        {
            public float[] position;
            public string type;
        }
    }
}
