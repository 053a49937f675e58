/*
 * Requests printable documents (product brochures, spec booklets and other print types) from the
 * remote API, waits for the server-side print job to finish, then saves the resulting file locally
 * and reveals it in Explorer. Each Prepare method POSTs a print request, reads the job id from the
 * response, and polls the job URL until its status is no longer "pending". The last polled
 * response is kept in the printResponse field, and DownloadPrintFileAsync reads the file id and
 * filename from it. A Prepare call must therefore finish successfully before a download. Cover
 * images for the two print types are fetched once and then served from in-memory caches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using TaltaTia.Remote.Types;

#pragma warning disable 1591

namespace DORRATEC.NetworkService
{
    public class PrintService : WebService
    {
        /// <summary>
        /// Root folder for saved print files. Start appends a trailing separator, so file names can
        /// be joined by plain concatenation.
        /// </summary>
        private string downloadsPath;

        /// <summary>
        /// Cache of brochure covers with their thumbnail textures. It starts empty, and an empty
        /// array is what tells GetCoverImagesAsync to fetch from the server.
        /// </summary>
        private BrochureCoverImagesItem[] brochureCoverImages = new BrochureCoverImagesItem[0];
        /// <summary>
        /// Cache for every cover type other than "productBrochure", filled the same way as
        /// brochureCoverImages.
        /// </summary>
        private BrochureCoverImagesItem[] specBookletCoverImages = new BrochureCoverImagesItem[0];
        /// <summary>
        /// Latest print response, overwritten by each Prepare step and poll. DownloadPrintFileAsync
        /// reads it for the file id and filename, then clears it, so each download needs a fresh
        /// Prepare call first.
        /// </summary>
        private PrintResponse printResponse;

        private void Start()
        {
            // The directory separator is appended here because later code builds paths as
            // downloadsPath + fileName. Without it the file name would be glued onto the folder
            // name.
            downloadsPath = Path.Combine(Application.persistentDataPath, "Downloads") + Path.DirectorySeparatorChar;

            Utils.EnsureDirectoryExists(downloadsPath);
        }

        /// <summary>
        /// <para>Get print cover images. (all)</para>
        /// <para>If data already exists, it will pass without calling api.</para>
        /// </summary>
        /// <param name="type"><see cref="ApiConfig.DBPRINTVIEWTYPES_BROCHURE"/>, <see cref="ApiConfig.DBPRINTVIEWTYPES_SPECBOOKLET"/></param>
        /// <returns></returns>
        public async Task<BrochureCoverImagesItem[]> GetCoverImagesAsync(string token, string type)
        {
            string url;
            UnityWebRequest request;

            // Only the exact string "productBrochure" uses the brochure cache; any other value
            // falls into the default branch and the spec booklet cache. Both branches do the same
            // work against their own array.
            switch (type)
            {
                case "productBrochure":
                    // The cache counts as filled once it holds at least one item. If the request
                    // fails, or the server returns zero images, the array stays empty and the next
                    // call asks the server again.
                    if (brochureCoverImages.Length < 1)
                    {
                        url = string.Format(ApiConfig.API_PRINT_COVER_IMAGES, type);
                        request = UnityWebRequestTexture.GetTexture(url);
                        request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                        request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

                        await request.SendWebRequest();

                        if (NetworkUtils.IsNetworkError(request))
                        {
                            Debug.LogError($"GetCoverImages failed. url: {url} request failed, responseCode: {request.responseCode}, error: {request.error}");
                        }
                        else
                        {
                            BrochureCoverImagesResponse response = JsonUtility.FromJson<BrochureCoverImagesResponse>(request.downloadHandler.text);
                            // The cache is assigned before any thumbnails download. A thumbnail
                            // that later fails still leaves its item in the cache, with no
                            // texture, and it is not retried on later calls.
                            this.brochureCoverImages = response.payload.print.coverImages;
                            request.Dispose();

                            // Thumbnails are fetched one after another, each awaited in turn. Five
                            // covers therefore cost five round trips in sequence after the list
                            // request.
                            foreach (var coverImage in this.brochureCoverImages)
                            {
                                url = ApiConfig.API_IMAGE + "/" + coverImage.thumbnail;
                                request = UnityWebRequestTexture.GetTexture(url);
                                request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                                request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

                                await request.SendWebRequest();

                                if (NetworkUtils.IsNetworkError(request))
                                {
                                    Debug.LogError($"GetCoverImages failed. url: {url} request failed, responseCode: {request.responseCode}, error: {request.error}");
                                }
                                else
                                {
                                    // The decoded texture is stored on the cached item itself, so
                                    // callers receive covers with thumbnails already attached.
                                    coverImage.thumbnailTexture = DownloadHandlerTexture.GetContent(request);
                                }
                                request.Dispose();
                            }
                        }

                        // Only the local variables are cleared here; the cached array keeps its
                        // contents for later calls.
                        url = null;
                        request = null;
                    }
                    return brochureCoverImages;
                default:
                    if (specBookletCoverImages.Length < 1)
                    {
                        url = string.Format(ApiConfig.API_PRINT_COVER_IMAGES, type);
                        request = UnityWebRequestTexture.GetTexture(url);
                        request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                        request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

                        await request.SendWebRequest();

                        if (NetworkUtils.IsNetworkError(request))
                        {
                            Debug.LogError($"GetCoverImages failed. url: {url} request failed, responseCode: {request.responseCode}, error: {request.error}");
                        }
                        else
                        {
                            BrochureCoverImagesResponse response = JsonUtility.FromJson<BrochureCoverImagesResponse>(request.downloadHandler.text);
                            this.specBookletCoverImages = response.payload.print.coverImages;
                            request.Dispose();

                            // Same sequential thumbnail download as the brochure branch, writing
                            // textures into the spec booklet cache items.
                            foreach (var coverImage in this.specBookletCoverImages)
                            {
                                url = ApiConfig.API_IMAGE + "/" + coverImage.thumbnail;
                                request = UnityWebRequestTexture.GetTexture(url);
                                request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                                request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

                                await request.SendWebRequest();

                                if (NetworkUtils.IsNetworkError(request))
                                {
                                    Debug.LogError($"GetCoverImages failed. url: {url} request failed, responseCode: {request.responseCode}, error: {request.error}");
                                }
                                else
                                {
                                    coverImage.thumbnailTexture = DownloadHandlerTexture.GetContent(request);
                                }
                                request.Dispose();
                            }
                        }

                        url = null;
                        request = null;
                    }
                    return specBookletCoverImages;
            }
        }

        /// <summary>
        /// Prepare brochure.
        /// <para><see cref="ApiConfig.API_SPEC"/> + "/" + "{spec key string}?/print/product-brochure-dorratec"</para>
        /// <para>POST</para>
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PrepareBrochureAsync(string token, string coverImageId, SpecResult spec, string productsPerPage, List<string> drawingScreenshots, CancellationToken ct)
        {
            var query = RequestQueries.BrochureInfo(coverImageId, spec, productsPerPage, drawingScreenshots);

            // The spec id plus a fixed print path is inserted into the API_SPEC format string to
            // form the POST target.
            var url = string.Format(ApiConfig.API_SPEC, spec.id + "/print/product-brochure-dorratec");
            // These headers are set on the base service before POST. They are set again before GET
            // because each inherited request is configured separately.
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string result = await POST(url, query);
            printResponse = JsonUtility.FromJson<PrintResponse>(result);

            // The first entry of productBrochureDorratec in the POST response gives the print job
            // id, and that id becomes the URL polled below.
            url = string.Format(ApiConfig.API_PRINT_JOB, printResponse.payload.spec.productBrochureDorratec[0].id);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // This GET fetches the job once, but the loop does not check its result. isComplete
            // always starts false, so the first real check happens about five seconds later.
            result = await GET(url);
            printResponse = JsonUtility.FromJson<PrintResponse>(result);

            bool isComplete = false;
            float time = 0;

            // The loop runs once per frame. Cancellation is checked every frame, while the server
            // is queried only when the accumulated time passes 5 seconds.
            while (!isComplete)
            {
                if (ct.IsCancellationRequested)
                {
                    return false;
                }

                // time grows by Time.deltaTime each frame. At 60 fps that is about 0.0167 per
                // frame, so the job is polled roughly every 300 frames, and resetting time to 0
                // restarts that interval.
                if (time > 5)
                {
                    time = 0;
                    var request = UnityWebRequest.Get(url);
                    request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                    request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

                    await request.SendWebRequest();

                    if (NetworkUtils.IsNetworkError(request))
                    {
                        Debug.LogError($"Failed downloading brochure: {url} failed, responseCode: {request.responseCode}, error: {request.error}");
                        // A network error while polling ends the method with false at once; it
                        // does not retry.
                        return false;
                    }

                    result = request.downloadHandler.text;

                    printResponse = JsonUtility.FromJson<PrintResponse>(result);
                    // Any status other than "pending" ends the loop. For example, a status of
                    // "failed" stops polling, and the method then returns false because only
                    // "complete" counts as success.
                    isComplete = !printResponse.payload.print.printJob[0].status.Equals("pending");
                    request = null;
                }

                time += Time.deltaTime;
                // Waiting zero seconds yields until the next frame, which keeps the loop from
                // blocking the main thread while time accumulates.
                await new WaitForSeconds(0f);
            }

            Debug.Log(printResponse.payload.print.printJob[0].status);

            return printResponse.payload.print.printJob[0].status.Equals("complete");
        }


        /// <summary>
        /// Prepare spec booklet.
        /// <para><see cref="ApiConfig.API_SPEC"/> + "/" + "{spec key string}?/print/spec-booklet</para>
        /// <para>POST</para>
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PrepareSpecBookletAsync(string token, string coverImageId, string specId, ContactInfo contactInfo, CancellationToken ct)
        {
            // Unlike the brochure, the spec booklet body carries only the cover id and the contact
            // details.
            var query = RequestQueries.SpecBookletInfo(coverImageId, contactInfo);

            var url = string.Format(ApiConfig.API_SPEC, specId + "/print/spec-booklet");
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string result = await POST(url, query);
            printResponse = JsonUtility.FromJson<PrintResponse>(result);

            // The job id comes from the first specBooklet entry of the POST response.
            url = string.Format(ApiConfig.API_PRINT_JOB, printResponse.payload.spec.specBooklet[0].id);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            result = await GET(url);
            printResponse = JsonUtility.FromJson<PrintResponse>(result);

            bool isComplete = false;

            // This loop waits a fixed five seconds before each poll, not per frame, so
            // cancellation is seen at most once per poll cycle.
            while (!isComplete)
            {
                if (ct.IsCancellationRequested)
                {
                    return false;
                }

                await new WaitForSeconds(5);

                var request = UnityWebRequest.Get(url);
                request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

                await request.SendWebRequest();

                if (NetworkUtils.IsNetworkError(request))
                {
                    Debug.LogError($"Failed downloading brochure: {url} failed, responseCode: {request.responseCode}, error: {request.error}");
                    return false;
                }

                result = request.downloadHandler.text;

                printResponse = JsonUtility.FromJson<PrintResponse>(result);
                // The same rule as the brochure applies: leaving "pending" ends polling, and the
                // return value below is true only for "complete".
                isComplete = !printResponse.payload.print.printJob[0].status.Equals("pending");
                request = null;
            }

            Debug.Log(printResponse.payload.print.printJob[0].status);

            return printResponse.payload.print.printJob[0].status.Equals("complete");
        }

        /// <summary>
        /// Prepare print job.
        /// <para><see cref="ApiConfig.API_SPEC"/> + "/" + "{spec key string}?/print/{print type}</para>
        /// <para>POST</para>
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PreparePrintJobAsync(string token, string specId, string printType, bool submittalIncludePricing, CancellationToken ct)
        {
            var query = string.Empty;

            var url = string.Format(ApiConfig.API_SPEC, specId + "/print/" + printType);
            UnityWebRequest request;

            // Only "submittal" sends a JSON body, built from the pricing flag. It gets an explicit
            // raw upload handler and a buffer download handler so the response text can be read
            // afterwards.
            if (printType.Equals("submittal"))
            {
                request = UnityWebRequest.Post(url, RequestQueries.METHOD_POST);
                query = RequestQueries.SubmittalInfo(submittalIncludePricing);

                request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(query));
                request.downloadHandler = new DownloadHandlerBuffer();
            }
            else
            {
                // Every other print type posts with an empty query string.
                request = UnityWebRequest.Post(url, query);
            }

            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                // The query is logged with the error so a failed submittal body can be inspected.
                Debug.LogError($"Failed downloading {printType}: {url} failed, responseCode: {request.responseCode}, error: {request.error}\nquery:{query}");
                return false;
            }

            var result = request.downloadHandler.text;
            printResponse = JsonUtility.FromJson<PrintResponse>(result);

            request.Dispose();
            string printJobId = "";

            // Each print type stores its job list under its own field of the spec payload. The
            // first entry of the matching list supplies the id to poll.
            if (printType.Equals("submittal"))
            {
                printJobId = printResponse.payload.spec.submittal[0].id;
            }
            else if (printType.Equals("schedule"))
            {
                printJobId = printResponse.payload.spec.schedule[0].id;
            }
            else if (printType.Equals("long-spec"))
            {
                printJobId = printResponse.payload.spec.longSpec[0].id;
            }
            else if (printType.Equals("short-spec"))
            {
                printJobId = printResponse.payload.spec.shortSpec[0].id;
            }
            else if (printType.Equals("manufacturer-specsheet"))
            {
                printJobId = printResponse.payload.spec.manufacturerSpecSheet[0].id;
            }
            else if (printType.Equals("revit"))
            {
                printJobId = printResponse.payload.spec.revit[0].id;
            }
            else if (printType.Equals("csi"))
            {
                printJobId = printResponse.payload.spec.csi[0].id;
            }

            // The job URL is rebuilt from the chosen id. From here on, polling works exactly as in
            // PrepareBrochureAsync, with a time-accumulated poll about every five seconds.
            url = string.Format(ApiConfig.API_PRINT_JOB, printJobId);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            result = await GET(url);
            printResponse = JsonUtility.FromJson<PrintResponse>(result);

            bool isComplete = false;
            float time = 0;

            while (!isComplete)
            {
                if (ct.IsCancellationRequested)
                {
                    return false;
                }

                if (time > 5)
                {
                    time = 0;
                    request = UnityWebRequest.Get(url);
                    request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                    request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

                    await request.SendWebRequest();

                    if (NetworkUtils.IsNetworkError(request))
                    {
                        Debug.LogError($"Failed downloading {printType}: {url} failed, responseCode: {request.responseCode}, error: {request.error}");
                        return false;
                    }

                    result = request.downloadHandler.text;

                    printResponse = JsonUtility.FromJson<PrintResponse>(result);
                    isComplete = !printResponse.payload.print.printJob[0].status.Equals("pending");
                    // Unlike the other polling loops, this one disposes each poll request once its
                    // text has been parsed.
                    request.Dispose();
                }

                time += Time.deltaTime;
                await new WaitForSeconds(0f);
            }

            Debug.Log(printResponse.payload.print.printJob[0].status);

            // Success means the final status is exactly "complete"; every other non-pending status
            // returns false.
            return printResponse.payload.print.printJob[0].status.Equals("complete");
        }

        /// <summary>
        /// Download brochure print print.
        /// <para><see cref="ApiConfig.API_FILE"/> + "/" + "{file id}?download=true"</para>
        /// <para>GET</para>
        /// </summary>
        public async void DownloadPrintFileAsync(string token, SpecResult spec)
        {
            // The file id of the first print job in the last response selects which file to
            // download.
            var url = string.Format(ApiConfig.API_FILE, printResponse.payload.print.printJob[0].fileId);
            var request = UnityWebRequest.Get(url);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"Failed downloading brochure: {url} failed, responseCode: {request.responseCode}, error: {request.error}");
            }
            else
            {
                // The substring "dorratec" is stripped from the server filename before saving.
                var fileName = printResponse.payload.print.printJob[0].filename.Replace("dorratec", "");

                var incremental = 1;
                // When the name is taken, a counter is inserted before the dot of the server
                // filename. For "report.pdf" the tries are "report (1).pdf", then "report
                // (2).pdf", and so on until a free name is found. Every dot in the name is
                // replaced, not only the last one.
                while (File.Exists(downloadsPath + fileName))
                {
                    fileName = printResponse.payload.print.printJob[0].filename.Replace(".", $" ({incremental}).");
                    incremental++;
                }

                byte[] bytes = request.downloadHandler.data;

                var downloadPath = downloadsPath + fileName;

                // WriteAllBytes creates the file or overwrites it. The loop above ensures the
                // chosen name did not exist when it was checked.
                File.WriteAllBytes(downloadPath, bytes);

                // Explorer's /select argument is given a backslash path, so any forward slashes
                // from the persistent data path are converted.
                downloadPath = downloadPath.Replace("/", "\\");

                await System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + downloadPath + "\"");
            }
            // The response is cleared even when the download failed, so a retry needs another
            // Prepare call first.
            printResponse = null;
        }
    }
}
