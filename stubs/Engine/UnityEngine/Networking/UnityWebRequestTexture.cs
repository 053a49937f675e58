// Stand-in for UnityEngine.Networking texture downloads: the body is decoded into a Texture2D (through ImageConversion) when the texture is first asked for; text and data stay readable.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D decoded;

        public Texture2D texture
        {
            get
            {
                if (decoded == null && data != null)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(data);
                }
                return decoded;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            var handler = www.downloadHandler as DownloadHandlerTexture;
            return handler != null ? handler.texture : null;
        }
    }
}
