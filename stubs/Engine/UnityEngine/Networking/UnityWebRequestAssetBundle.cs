// Stand-in for UnityEngine.Networking asset bundle downloads: the body is read as a stand-in bundle (see AssetBundle.cs); with a valid Hash128 version it is kept in and read from the Caching folders.
using System.IO;

namespace UnityEngine.Networking
{
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, 0), null);
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, hash, crc), null);
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly Hash128 hash;

        public AssetBundle assetBundle { get; private set; }

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
        }

        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc)
        {
            this.hash = hash;
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var handler = www.downloadHandler as DownloadHandlerAssetBundle;
            return handler != null ? handler.assetBundle : null;
        }

        /// <summary>The kept bytes of this bundle version, when a valid version was asked for and a cache holds it.</summary>
        internal byte[] ReadFromCache(string url)
        {
            string file = Caching.FindCached(Caching.BundleName(url), hash);
            return file != null ? File.ReadAllBytes(file) : null;
        }

        internal override string Process(UnityWebRequest request, WebRequestRunner.Response response)
        {
            try
            {
                assetBundle = AssetBundle.Read(data, Caching.BundleName(request.url));
            }
            catch (System.Exception e)
            {
                return "Failed to load the AssetBundle: " + e.Message;
            }
            if (!response.fromCache)
            {
                Caching.Store(Caching.BundleName(request.url), hash, data);
            }
            return null;
        }
    }
}
