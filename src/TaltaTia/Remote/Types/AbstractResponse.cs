/*
 * Base type for server replies that keeps the shared meta block; each response subclass adds its
 * own payload field next to it.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class AbstractResponse
    {
        public Meta meta;

        [Serializable]
        public class Meta
        {
            /// <summary>
            /// Every meta field is a string, so times, versions and paths keep the server's text
            /// exactly as sent.
            /// </summary>
            public string render;
            public string apiVersion;
            public string serviceName;
            public string serviceVersion;
            public string requestTime;
            public string requestMethod;
            public string requestPath;
            public string requestHost;
            public string requestQueryString;
            public string cacheInfo;
        }
    }
}
