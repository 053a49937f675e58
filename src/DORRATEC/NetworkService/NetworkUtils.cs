/*
 * Reports a request as failed when it hit a transport error or an HTTP error status.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace DORRATEC.NetworkService
{
    public static class NetworkUtils
    {
        public static bool IsNetworkError(UnityWebRequest uwr)
        {
            return uwr.isNetworkError || uwr.isHttpError;
        }
    }
}
