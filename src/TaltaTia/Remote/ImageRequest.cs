/*
 * Downloads and uploads image files through the inherited Request GET and multipart POST. Download
 * hands back the raw response stream, or null when GET returns null, and leaves closing that
 * stream to the caller. Upload reads the reply as JSON with Unity's JsonUtility and works only
 * with the first entry of payload.file.files.
 */
using Newtonsoft.Json;
using System.IO;
using System.Net;
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

namespace TaltaTia.Remote {
    public class ImageRequest : Request {

        public ImageRequest(string headerAppId, string appId) {
            SetRequestHeader(headerAppId, appId);
        }

        public Stream Download(string url) {
            Debug.Log("ImageRequest.Download url " + url);
            var response = GET(url);
            return response?.GetResponseStream();
        }

        /// <summary>
        /// Uploads the file under field "dorratec" with content type "png" and returns the first
        /// returned file id. Failures throw to the caller.
        /// </summary>
        public string Upload(string uri, string file) {
            Request.UploadFile[] files = new Request.UploadFile[] {
                new Request.UploadFile("dorratec", Path.GetFileName(file), file, "png")
            };

            HttpWebResponse jsonResponse = POST(uri, files, null);

            string responseString = new StreamReader(jsonResponse.GetResponseStream()).ReadToEnd();
            jsonResponse.Close();
            Debug.Log("upload response: " + responseString);
            FileResponse response = UnityEngine.JsonUtility.FromJson<FileResponse>(responseString);
            // Logs the first file's id, userId, path, uploaded, size and origFileName formatted
            // into one text line; this reads files[0], so an empty files array fails here before
            // the return.
            Debug.Log(
                "$this->execute(\"INSERT IGNORE INTO `fileUpload` (`id`, `userId`, `mediaType`, `path`, `uploaded`, `size`, `origFileName`)" +
                string.Format("VALUES('{0}', '{1}', 'image/png', '{2}', '{3}', '{4}', '{5}')\");",
                response.payload.file.files[0].id,
                response.payload.file.files[0].userId,
                response.payload.file.files[0].path,
                response.payload.file.files[0].uploaded,
                response.payload.file.files[0].size,
                response.payload.file.files[0].origFileName)
            );

            return response.payload.file.files[0].id;
        }

    }
}
