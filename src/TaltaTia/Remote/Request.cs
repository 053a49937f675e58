/*
 * Sends HTTP requests for its subclasses through HttpWebRequest and returns the HttpWebResponse,
 * or null when sending or receiving fails. Every verb helper leads into the four-argument private
 * request method. String bodies are UTF-8 encoded first, and multipart uploads are written by
 * writeUploadRequest; both arrive there as a callback that fills an in-memory buffer before the
 * request stream opens. Headers stored through SetRequestHeader stay on the instance and are
 * copied onto every later request, so a token or app ID must be set before the verb is called.
 * When the STANDIN_REDIRECT environment variable is set, Redirect can send non-loopback urls to
 * another base address.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using DORRATEC.NetworkService;

namespace TaltaTia.Remote
{
    /*
     * request to server(network)
     */
    public abstract class Request
    {
        // header value container
        private Dictionary<string, string> requestHeaders = new Dictionary<string, string>();

        //
        // Methods
        //
        public void SetToken(string token)
        {
            // The token is stored like any other header, so it replaces an earlier token and rides
            // on every request made after this call.
            this.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
        }

        protected HttpWebResponse GET(string url)
        {
            return this.request(url, RequestQueries.METHOD_GET);
        }

        protected HttpWebResponse DELETE(string url)
        {
            return this.request(url, RequestQueries.METHOD_DELETE);
        }

        protected HttpWebResponse OPTIONS(string url)
        {
            return this.request(url, RequestQueries.METHOD_OPTIONS);
        }

        protected HttpWebResponse PATCH(string url)
        {
            return this.request(url, RequestQueries.METHOD_PATCH);
        }

        protected HttpWebResponse PATCH(string url, string contentType, string contentData)
        {
            return this.request(url, RequestQueries.METHOD_PATCH, contentType, contentData);
        }

        protected HttpWebResponse POST(string url, string contentType, string contentData)
        {
            return this.request(url, RequestQueries.METHOD_POST, contentType, contentData);
        }

        protected HttpWebResponse POST(string url, string contentType, Action<HttpWebRequest, Stream> inputProvider)
        {
            return this.request(url, RequestQueries.METHOD_POST, contentType, inputProvider);
        }

        protected HttpWebResponse POST(string url, UploadFile[] files, NameValueCollection values = null)
        {
            return this.upload(url, RequestQueries.METHOD_POST, files, values);
        }
        
        /// <summary>
        /// Unlike Dictionary.Add, which throws on a duplicate key, setting a name a second time
        /// here replaces its value.
        /// </summary>
        protected void SetRequestHeader(string name, string value)
        {
            if (this.requestHeaders.ContainsKey(name))
            {
                this.requestHeaders[name] = value;
                return;
            }

            this.requestHeaders.Add(name, value);
        }

        private HttpWebResponse request(string url, string method)
        {
            // The cast picks the callback overload, because a bare null would match both the
            // string and the Action overloads.
            return this.request(url, method, null, (Action<HttpWebRequest, Stream>) null);
        }

        private HttpWebResponse request(string url, string method, string contentType, string contentData)
        {
            // The body is encoded once, before the request is created. A null contentData throws
            // here, outside the try blocks of the inner method, so the exception reaches the
            // caller.
            var buffer = Encoding.UTF8.GetBytes(contentData);

            return this.request(url, method, contentType, (_, stream) =>
            {
                stream.Write(buffer, 0, buffer.Length);
            });
        }

        private HttpWebResponse request(string url, string method, string contentType,
            Action<HttpWebRequest, Stream> inputProvider)
        {
            // Redirect runs first and may rewrite the url; originalHost is null unless it did.
            var request = (HttpWebRequest) WebRequest.Create(Redirect(url, out var originalHost));
            
            request.Method = method;

            if (originalHost != null)
            {
                request.Headers.Set("X-Original-Host", originalHost);
            }
            
            // The upload path passes plain "multipart/form-data" here, and writeUploadRequest
            // later replaces it with the value that carries the boundary.
            if (string.IsNullOrEmpty(contentType) == false)
            {
                request.ContentType = contentType;
            }

            HttpWebResponse httpWebResponse;

            if (this.requestHeaders.Count > 0)
            {
                foreach (var item in this.requestHeaders)
                {
                    // Headers.Set replaces any header of the same name, so a stored header named
                    // X-Original-Host would override the one set above.
                    request.Headers.Set(item.Key, item.Value);
                }
            }

            // A null provider means no body is written, which is the case for GET, DELETE, OPTIONS
            // and the bodiless PATCH.
            if (inputProvider != null)
            {
                try
                {
                    // The body is built in memory first, so the provider can still set headers
                    // such as ContentType before the request stream is opened.
                    using (var buffer = new MemoryStream())
                    {
                        inputProvider(request, buffer);

                        // MemoryStream.WriteTo copies the whole buffer whatever its position, so
                        // the provider does not need to rewind it.
                        using (var stream = request.GetRequestStream())
                        {
                            buffer.WriteTo(stream);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // A failure while writing the body is logged, and the request is not sent.
                    Debug.LogWarning("Exception found in request.GetRequestStream()");
                    Debug.LogException(exception);
                    request.Abort();
                    // This gives the same null result as a failed response below, so callers see
                    // one outcome for both stages.
                    return null;
                }
            }

            httpWebResponse = null;

            try
            {
                // GetResponse also throws a WebException for non-success status codes, so an error
                // status reaches the caller as null rather than as a response.
                httpWebResponse = (HttpWebResponse) request.GetResponse();
            }
            catch (Exception exception)
            {
                var webException = exception as WebException;
                if (webException != null && webException.Response != null)
                {
                    // The error response is closed so that its connection is released before the
                    // method returns null.
                    webException.Response.Close();
                }

                Debug.LogWarning("Exception found in HttpWebResponse to "+url);
                Debug.LogException(exception);
            }

            // A non-null response belongs to the caller, who must close it.
            return httpWebResponse;
        }
        
        /// <summary>
        /// While STANDIN_REDIRECT names a local address, a request to any other host goes there with
        /// its path and query; originalHost is then the host the url named.
        /// </summary>
        private static string Redirect(string url, out string originalHost)
        {
            originalHost = null;
            var redirect = Environment.GetEnvironmentVariable("STANDIN_REDIRECT");
            // The Uri is parsed before the variable is checked, so a relative or malformed url
            // throws UriFormatException even when no redirect is set.
            var target = new Uri(url);

            // Either an unset or empty variable, or a url that already points at loopback, leaves
            // the url unchanged.
            if (string.IsNullOrEmpty(redirect) || target.IsLoopback)
            {
                return url;
            }

            originalHost = target.Host;
            // A trailing slash on the variable is trimmed, so appending a PathAndQuery of
            // "/spec/1?x=2" leaves a single slash between the base and the path.
            return redirect.TrimEnd('/') + target.PathAndQuery;
        }

        /// <summary>
        /// Describes one file part. Key is the form field name, Name is the filename sent in the
        /// part header, File is the local path opened for reading, and ContentType is the part's
        /// own type. Inside Request, the name UploadFile resolves to this nested type and not to
        /// the Types one.
        /// </summary>
        protected class UploadFile
        {
            public UploadFile(string key, string name, string file, string contentType)
            {
                this.ContentType = contentType;
                this.Key = key;
                this.Name = name;
                this.File = file;
            }

            public string ContentType;
            public string File;
            public string Key;
            public string Name;
        }
        
        HttpWebResponse upload(string url, string method, UploadFile[] files, NameValueCollection additional = null)
        {
            return this.request(url, method, "multipart/form-data", ((request, stream) =>
            {
                this.writeUploadRequest(request, stream, files, additional);
            }));
        }
        
        private void writeUploadRequest(HttpWebRequest request, Stream stream, UploadFile[] files,
            NameValueCollection values)
        {
            // Line breaks are CRLF on every platform, as multipart framing expects.
            var newline = "\r\n";

            // The boundary is 28 dashes followed by the current tick count in hex. It is not
            // checked against the file contents.
            var boundary = new string('-', 28) + DateTime.Now.Ticks.ToString("x");

            // This must happen before GetRequestStream, which the buffering in request allows.
            request.ContentType = "multipart/form-data; boundary=" + boundary;

            // Each file part opens with CRLF, "--" and the boundary, and the closing marker
            // appends "--" after the boundary.
            var beginBoundary = Encoding.ASCII.GetBytes(newline + "--" + boundary + newline);
            var endBoundary = Encoding.ASCII.GetBytes(newline + "--" + boundary + "--");

            // Each form field carries its own leading boundary inside this template, so the loop
            // below writes no separate beginBoundary for values.
            var formdataTemplate = newline + "--" + boundary + newline +
                                   "Content-Disposition: form-data; name=\"{0}\";" + newline + newline + "{1}";

            if (values != null)
            {
                foreach (string key in values.Keys)
                {
                    var formitem = string.Format(formdataTemplate, key, values[key]);
                    // Field text is encoded as ASCII, and characters outside ASCII become '?'.
                    var formitembytes = System.Text.Encoding.ASCII.GetBytes(formitem);
                    stream.Write(formitembytes, 0, formitembytes.Length);
                }
            }

            var fileformdataTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" +
                                       newline + "Content-Type: {2}" + newline + newline;

            // files must be non-null; an empty array writes no file parts.
            for (var i = 0; i < files.Length; i++)
            {
                stream.Write(beginBoundary, 0, beginBoundary.Length);

                var header = string.Format(fileformdataTemplate, files[i].Key, files[i].Name, files[i].ContentType);
                var headerbytes = Encoding.ASCII.GetBytes(header);
                stream.Write(headerbytes, 0, headerbytes.Length);

                // Each file is opened in turn and copied in 1024-byte chunks. A missing file
                // throws here, and request then logs it and returns null without sending.
                using (var fileStream = new FileStream(files[i].File, FileMode.Open, FileAccess.Read))
                {
                    var buffer = new byte[1024];
                    int bytesRead;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        stream.Write(buffer, 0, bytesRead);
                    }
                }
            }

            // The closing boundary is written even when there are no values and no files.
            stream.Write(endBoundary, 0, endBoundary.Length);
        }

        /// <summary>
        /// Only logs a warning when the app ID or token header is absent or empty; it does not stop
        /// a request.
        /// </summary>
        void ValidateRequestHeaderState()
        {
            if (this.requestHeaders.ContainsKey(RequestQueries.HEADER_APP_ID) == false ||
                string.IsNullOrEmpty(this.requestHeaders[RequestQueries.HEADER_APP_ID]))
            {
                Debug.LogWarning("No App ID set!");
            }

            if (this.requestHeaders.ContainsKey(RequestQueries.HEADER_TOKEN) == false ||
                string.IsNullOrEmpty(this.requestHeaders[RequestQueries.HEADER_TOKEN]))
            {
                Debug.LogWarning("No Token set!");
            }
        }
    }
}
