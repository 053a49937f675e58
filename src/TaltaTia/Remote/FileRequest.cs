using Newtonsoft.Json;
using System.IO;
using System.Net;
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

namespace TaltaTia.Remote {
    public class FileRequest : Request {

        public FileRequest(string headerAppId, string appId) {
            SetRequestHeader(headerAppId, appId);
        }

        /// <summary>
        /// Returns the open response stream, or null with no response. The caller owns the stream
        /// and must dispose it to free the connection.
        /// </summary>
        public Stream Download(string url) {
            Debug.Log("FileRequest.Download url " + url);
            var response = GET(url);
            return response?.GetResponseStream();
        }

        /// <summary>
        /// Requests upload file
        /// </summary>
        /// <param name="uri"> the upload endpoint</param>
        /// <param name="file"> path of the file on the computer</param>
        /// <returns> the id of the file on the cloud</returns>
        public string Upload(string uri, string file) {
            // Sends the file as multipart under the field name "dorratec" with type application/zip,
            // whatever its extension.
            UploadFile[] files = new UploadFile[] {
                new UploadFile("dorratec", Path.GetFileName(file), file, "application/zip")
            };

            // No try/catch: upload or parse failures, or an empty files array, throw to the
            // caller.
            HttpWebResponse jsonResponse = POST(uri, files, null);

            string responseString = new StreamReader(jsonResponse.GetResponseStream()).ReadToEnd();
            jsonResponse.Close();
            Debug.Log("upload response: " + responseString);
            FileResponse response = JsonUtility.FromJson<FileResponse>(responseString);
            // Only the first returned file id is used.
            return response.payload.file.files[0].id;
        }

    }
}
