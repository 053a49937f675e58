/*
 * Downloads files into per-kind folders under Unity's persistent data path and uploads
 * screenshots. Start creates the Revit and Spec Sheets folders and stores their paths with a
 * trailing separator, which the download methods rely on to append a file name directly. Each
 * download sends the token and app id on its own UnityWebRequest and stops on a network error. It
 * then confirms through IsInsideFolder that the name keeps the file inside its folder, writes the
 * bytes and opens Explorer on the file. The screenshot upload instead uses the inherited header
 * and POST helpers and returns the stored file's ID.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using TaltaTia.Remote.Types;

namespace DORRATEC.NetworkService
{
    public class FileService : WebService
    {
        private string revitFilesPath;
        private string specSheetsPath;

        /// <summary>
        /// Unity calls Start once before the first frame update. The trailing separator added here
        /// is what lets fileName be concatenated below without Path.Combine.
        /// </summary>
        private void Start()
        {
            revitFilesPath = Path.Combine(Application.persistentDataPath, "Revit") + Path.DirectorySeparatorChar;
            Utils.EnsureDirectoryExists(this.revitFilesPath);

            specSheetsPath = Path.Combine(Application.persistentDataPath, "Spec Sheets") + Path.DirectorySeparatorChar;
            Utils.EnsureDirectoryExists(specSheetsPath);
        }

        /// <summary>
        /// Returns nothing to await, so callers learn the outcome only from the log or the Explorer
        /// window that opens.
        /// </summary>
        public async void DownloadRevitFileAsync(string token, string fileName, string url)
        {
            // Uses a bare UnityWebRequest rather than the inherited helpers, so the headers are
            // set on this request object only.
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(String.Format("Failed downloading revit file: {0} failed, responseCode: {1}, error: {2}",
                                             url,
                                             request.responseCode,
                                             request.error));
                return;
            }
            else
            {
                byte[] fileBytes = request.downloadHandler.data;
                string filePath = this.revitFilesPath + fileName;
                // Refuses names such as "..\\x.rfa" or an absolute path that resolves outside the
                // Revit folder. It also refuses an empty name, which resolves to the folder
                // itself.
                if (!IsInsideFolder(this.revitFilesPath, filePath))
                {
                    Debug.LogError(String.Format("Failed saving revit file: {0} is not a valid file name", fileName));
                    return;
                }
                // An existing file with the same name is overwritten.
                File.WriteAllBytes(filePath, fileBytes);

                filePath = filePath.Replace(@"/", @"\"); // explorer doesn't like front slashes
                // The /select switch opens the containing folder with the file highlighted.
                // Quoting the path keeps spaces, as in "Spec Sheets", from splitting the argument.
                await System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
            }
        }

        /// <summary>
        /// Follows the same flow as DownloadRevitFileAsync, but saves into the Spec Sheets folder.
        /// </summary>
        public async void DownloadSpecSheetAsync(string token, string fileName, string url)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(String.Format("Failed downloading revit file: {0} failed, responseCode: {1}, error: {2}",
                                             url,
                                             request.responseCode,
                                             request.error));
                return;
            }
            else
            {
                byte[] fileBytes = request.downloadHandler.data;
                string filePath = this.specSheetsPath + fileName;
                // Applies the same containment rule as the Revit download, against the Spec Sheets
                // folder.
                if (!IsInsideFolder(this.specSheetsPath, filePath))
                {
                    Debug.LogError(String.Format("Failed saving spec sheet: {0} is not a valid file name", fileName));
                    return;
                }
                File.WriteAllBytes(filePath, fileBytes);

                filePath = filePath.Replace(@"/", @"\"); // explorer doesn't like front slashes
                await System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
            }
        }

        /// <summary>
        /// GetFullPath resolves ".." segments and relative parts before the comparison. The
        /// trailing separator keeps a sibling such as "Revit2" from matching "Revit", and the
        /// length check excludes the folder itself. For example, folder C:\App\Revit\ with file
        /// C:\App\Revit\..\x.rfa resolves to C:\App\x.rfa. That does not start with C:\App\Revit\,
        /// so the result is false. Case is ignored in the comparison.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            string basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) &&
                !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.Length > basePath.Length &&
                   fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Encodes the texture to PNG, then uploads it as multipart form data along with the
        /// current frame count. Returns the first uploaded file's ID, or an empty string when POST
        /// yields null or empty text.
        /// </summary>
        public async Task<string> PostScreenshotAsync(string authToken, string imageName, Texture2D img)
        {
            string screenShotID = string.Empty;
            byte[] imgBytes = img.EncodeToPNG();

            await new WaitForEndOfFrame();

            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);

            WWWForm formData = new WWWForm();
            formData.AddField("frameCount", Time.frameCount.ToString());
            // The MIME type image/png matches the EncodeToPNG call above, and the file name sent
            // is imageName plus ".png".
            formData.AddBinaryData("dorratecScreenshot", imgBytes, imageName + ".png", "image/png");

            string result = await POST(ApiConfig.API_FILE_UPLOAD, formData, imgBytes);

            if (!string.IsNullOrEmpty(result))
            {
                FileResponse fileResponse = JsonConvert.DeserializeObject<FileResponse>(result, RequestQueries.jsonSerializerSettings);
                // Takes files[0], so an empty files list throws here instead of returning an empty
                // ID.
                screenShotID = fileResponse.payload.file.files[0].id;
            }

            Debug.Log(result);

            return screenShotID;
        }
    }
}
