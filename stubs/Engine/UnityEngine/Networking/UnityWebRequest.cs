// Stand-in for UnityEngine.Networking (UnityWebRequest): real HTTP over one shared HttpClient, file:// URLs and plain paths read from disk, completed on the main thread inside a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private bool sent;
        private bool disposed;

        internal CancellationTokenSource cancel;
        internal UnityWebRequestAsyncOperation operation;
        internal Task<WebRequestRunner.Response> task;

        public string method = "GET";
        public string url;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }

        public bool isNetworkError
        {
            get { return result == Result.ConnectionError || result == Result.DataProcessingError; }
        }

        public bool isHttpError
        {
            get { return result == Result.ProtocolError; }
        }

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, "DELETE");
        }

        /// <summary>The string is sent URL-encoded as a form body, as Unity does.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] body = Encoding.UTF8.GetBytes(System.Net.WebUtility.UrlEncode(postData ?? ""));
            var upload = new UploadHandlerRaw(body);
            upload.contentType = "application/x-www-form-urlencoded";
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var upload = new UploadHandlerRaw(formData.data);
            string contentType;
            if (formData.headers.TryGetValue("Content-Type", out contentType))
            {
                upload.contentType = contentType;
            }
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), upload);
        }

        public void SetRequestHeader(string name, string value)
        {
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            }
            // Unity rejects a null or empty header name with an ArgumentException, as well as
            // headers it does not allow scripts to set; this stub stores any non-null name, and a
            // null name fails inside the dictionary instead.
            requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            string value;
            return requestHeaders.TryGetValue(name, out value) ? value : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent and cannot be sent again");
            }
            sent = true;
            operation = new UnityWebRequestAsyncOperation(this);
            WebRequestRunner.Start(this, new Dictionary<string, string>(requestHeaders, StringComparer.OrdinalIgnoreCase));
            return operation;
        }

        /// <summary>Called by the runner on the main thread when the transfer has ended.</summary>
        internal void Finish(WebRequestRunner.Response response)
        {
            responseCode = response.code;
            if (response.connectionError != null)
            {
                result = Result.ConnectionError;
                error = response.connectionError;
            }
            else
            {
                if (downloadHandler != null)
                {
                    downloadHandler.Receive(response.body);
                }
                if (response.code >= 400)
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + response.code + " " + response.reason;
                }
                else
                {
                    string processingError = downloadHandler != null ? downloadHandler.Process(this, response) : null;
                    if (processingError != null)
                    {
                        result = Result.DataProcessingError;
                        error = processingError;
                    }
                    else
                    {
                        result = Result.Success;
                    }
                }
            }
            isDone = true;
            operation.Finish();
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            // Dispose here only cancels an unfinished transfer. By default, Unity's Dispose also
            // disposes the upload and download handlers. In this stub both handlers' Dispose
            // bodies are empty, so their data stays readable afterwards.
            if (cancel != null && !isDone)
            {
                cancel.Cancel();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        internal void Finish()
        {
            Complete();
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;

        public byte[] data
        {
            get { return payload; }
        }

        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        private byte[] received;

        public byte[] data
        {
            get { return received; }
        }

        public string text
        {
            // The text is always decoded as UTF-8. Unity chooses the encoding from the charset in
            // the response's Content-Type header and falls back to UTF-8 only when none is given.
            get { return received == null ? "" : Encoding.UTF8.GetString(received); }
        }

        internal void Receive(byte[] body)
        {
            received = body ?? new byte[0];
        }

        /// <summary>Turns the received bytes into the handler's content; returns an error text or null.</summary>
        internal virtual string Process(UnityWebRequest request, WebRequestRunner.Response response)
        {
            return null;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>
    /// Builds a form body: URL-encoded while it holds only fields, multipart/form-data once it holds
    /// binary data.
    /// </summary>
    public class WWWForm
    {
        private readonly List<string> fieldNames = new List<string>();
        private readonly List<byte[]> fieldValues = new List<byte[]>();
        private readonly List<string> fileNames = new List<string>();
        private readonly List<string> mimeTypes = new List<string>();
        private readonly string boundary = "standin-" + Guid.NewGuid().ToString("N");
        private bool containsFiles;

        public void AddField(string fieldName, string value)
        {
            fieldNames.Add(fieldName);
            fieldValues.Add(Encoding.UTF8.GetBytes(value ?? ""));
            fileNames.Add(null);
            mimeTypes.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            fieldNames.Add(fieldName);
            fieldValues.Add(contents ?? new byte[0]);
            fileNames.Add(fileName ?? fieldName + ".dat");
            mimeTypes.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var result = new Dictionary<string, string>();
                result["Content-Type"] = containsFiles
                    ? "multipart/form-data; boundary=\"" + boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                var body = new MemoryStream();
                if (!containsFiles)
                {
                    for (int i = 0; i < fieldNames.Count; i++)
                    {
                        string pair = (i > 0 ? "&" : "") + System.Net.WebUtility.UrlEncode(fieldNames[i]) + "="
                            + System.Net.WebUtility.UrlEncode(Encoding.UTF8.GetString(fieldValues[i]));
                        Write(body, pair);
                    }
                    return body.ToArray();
                }
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    Write(body, "--" + boundary + "\r\n");
                    Write(body, "Content-Type: " + mimeTypes[i] + "\r\n");
                    Write(body, "Content-disposition: form-data; name=\"" + fieldNames[i] + "\"");
                    if (fileNames[i] != null)
                    {
                        Write(body, "; filename=\"" + fileNames[i] + "\"");
                    }
                    Write(body, "\r\n\r\n");
                    body.Write(fieldValues[i], 0, fieldValues[i].Length);
                    Write(body, "\r\n");
                }
                Write(body, "--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>
    /// Runs the transfers: HTTP on the shared HttpClient, files from disk, each on the thread pool;
    /// a frame callback hands finished ones back to their requests on the main thread.
    /// </summary>
    internal static class WebRequestRunner
    {
        internal class Response
        {
            public long code;
            public string reason;
            public byte[] body;
            public string connectionError;
            public bool fromCache;
        }

        /// <summary>
        /// HttpClientHandler follows redirects on its own, up to its default of 50, and the request
        /// sees only the final response. Unity instead applies the request's redirectLimit, which
        /// defaults to 32.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
        private static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();
        private static bool hooked;

        internal static void Start(UnityWebRequest request, Dictionary<string, string> headers)
        {
            Hook();
            request.cancel = new CancellationTokenSource();
            var assetBundleHandler = request.downloadHandler as DownloadHandlerAssetBundle;
            byte[] cached = assetBundleHandler != null ? assetBundleHandler.ReadFromCache(request.url) : null;
            if (cached != null)
            {
                request.task = Task.FromResult(new Response { code = 200, reason = "OK", body = cached, fromCache = true });
            }
            else
            {
                byte[] body = request.uploadHandler != null ? request.uploadHandler.data : null;
                string contentType = null;
                if (!headers.TryGetValue("Content-Type", out contentType) && request.uploadHandler != null)
                {
                    contentType = request.uploadHandler.contentType ?? "application/octet-stream";
                }
                headers.Remove("Content-Type");
                string url = request.url;
                string method = string.IsNullOrEmpty(request.method) ? "GET" : request.method;
                CancellationToken token = request.cancel.Token;
                request.task = Task.Run(() => Transfer(url, method, headers, body, contentType, token));
            }
            lock (inFlight)
            {
                inFlight.Add(request);
            }
        }

        private static void Hook()
        {
            if (hooked)
            {
                return;
            }
            hooked = true;
            EngineHost.RegisterPendingSource(() =>
            {
                lock (inFlight)
                {
                    return inFlight.Count;
                }
            });
            EngineHost.RegisterFrameCallback(Poll);
        }

        private static void Poll()
        {
            List<UnityWebRequest> finished = null;
            lock (inFlight)
            {
                for (int i = inFlight.Count - 1; i >= 0; i--)
                {
                    if (inFlight[i].task.IsCompleted)
                    {
                        if (finished == null)
                        {
                            finished = new List<UnityWebRequest>();
                        }
                        finished.Insert(0, inFlight[i]);
                        inFlight.RemoveAt(i);
                    }
                }
            }
            if (finished == null)
            {
                return;
            }
            foreach (UnityWebRequest request in finished)
            {
                Response response;
                if (request.task.IsFaulted || request.task.IsCanceled)
                {
                    response = new Response { connectionError = request.task.IsCanceled ? "Request aborted" : "Cannot connect to destination host" };
                }
                else
                {
                    response = request.task.Result;
                }
                request.Finish(response);
            }
        }

        private static async Task<Response> Transfer(string url, string method, Dictionary<string, string> headers, byte[] body, string contentType, CancellationToken token)
        {
            string localPath = LocalPath(url);
            if (localPath != null)
            {
                if (!File.Exists(localPath))
                {
                    return new Response { connectionError = "Cannot connect to destination host" };
                }
                return new Response { code = 200, reason = "OK", body = File.ReadAllBytes(localPath) };
            }

            Uri target;
            string originalHost;
            if (!Uri.TryCreate(url, UriKind.Absolute, out target))
            {
                return new Response { connectionError = "Cannot resolve destination host" };
            }
            target = Redirect(target, out originalHost);

            var message = new HttpRequestMessage(new HttpMethod(method), target);
            foreach (KeyValuePair<string, string> header in headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (originalHost != null)
            {
                message.Headers.TryAddWithoutValidation("X-Original-Host", originalHost);
            }
            if (body != null)
            {
                message.Content = new ByteArrayContent(body);
                if (!string.IsNullOrEmpty(contentType))
                {
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
            }

            try
            {
                using (HttpResponseMessage response = await client.SendAsync(message, token).ConfigureAwait(false))
                {
                    byte[] bytes = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    int code = (int)response.StatusCode;
                    string reason = response.ReasonPhrase;
                    if (string.IsNullOrEmpty(reason))
                    {
                        reason = response.StatusCode.ToString();
                    }
                    return new Response { code = code, reason = reason, body = bytes };
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                return new Response { connectionError = "Request aborted" };
            }
            catch (OperationCanceledException)
            {
                // The only timeout here is HttpClient's default of 100 seconds, whose cancellation
                // arrives without the request's own token being set. Unity's default timeout of 0
                // waits with no limit.
                return new Response { connectionError = "Request timeout" };
            }
            catch (HttpRequestException e)
            {
                bool unresolved = e.InnerException is System.Net.Sockets.SocketException socket
                    && socket.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound;
                return new Response { connectionError = unresolved ? "Cannot resolve destination host" : "Cannot connect to destination host" };
            }
        }

        /// <summary>The file a file:// URL or a plain path names, or null for other URLs.</summary>
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
                {
                    return uri.LocalPath;
                }
                return Uri.UnescapeDataString(url.Substring(5).TrimStart('/').Insert(0, "/"));
            }
            if (url.Contains("://"))
            {
                return null;
            }
            return url;
        }

        /// <summary>
        /// While STANDIN_REDIRECT names an address, a URL to any host but loopback goes there with
        /// its path and query; the original host is given back for the X-Original-Host header.
        /// </summary>
        internal static Uri Redirect(Uri target, out string originalHost)
        {
            originalHost = null;
            string redirect = Environment.GetEnvironmentVariable("STANDIN_REDIRECT");
            if (string.IsNullOrEmpty(redirect) || target.IsLoopback)
            {
                return target;
            }
            Uri destination;
            if (!Uri.TryCreate(redirect, UriKind.Absolute, out destination))
            {
                return target;
            }
            originalHost = target.Host;
            return new Uri(destination.GetLeftPart(UriPartial.Authority) + destination.AbsolutePath.TrimEnd('/') + target.PathAndQuery);
        }
    }
}
