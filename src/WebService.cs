/*
 * Wraps UnityWebRequest for GET, DELETE, PATCH and POST calls that return the response text, or
 * null on failure or cancellation. Headers set with SetRequestHeader are applied to the next
 * request of any kind and then cleared. Each protected call takes its token from the shared cts
 * when it is made. StartQuedCall and Search run GET, POST and PATCH calls one at a time and report
 * through the action callbacks. StopSearch cancels that token and swaps in a fresh source, so
 * later calls start uncancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Debug = UnityEngine.Debug;
using DORRATEC.NetworkService;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading.Tasks;

public class WebService : MonoBehaviour
{
    /// <summary>
    /// Nothing here removes entries; Search and StopSearch read only the last one, so older entries
    /// stay in the list.
    /// </summary>
    public List<SearchInfo> SearchQue = new List<SearchInfo>();

    /// <summary>
    /// Shared by all request methods: whichever request is sent next consumes and clears it.
    /// </summary>
    private Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
    protected const bool showDetailedWebcallDebugLogs = true;


    /// <summary>
    /// Search handles these three; DELETE is reachable only by calling DELETE directly.
    /// </summary>
    public enum CallType
    {
        GET,
        POST,
        PATCH
    };

    public class SearchInfo
    {
        public string url;
        public string query;
        public CallType type;
    }


    /// <summary>
    /// Add key/ value pair for Request headers
    /// If key already given value will be changed
    /// </summary>
    protected void SetRequestHeader(string headerName, string headerValue)
    {
        if (requestHeaders.ContainsKey(headerName))
        {
            requestHeaders[headerName] = headerValue;
        }
        else
        {
            requestHeaders.Add(headerName, headerValue);
        }
    }


    #region search end callback

    public Action<string, string, CallType> OnQueStart;
    public Action<string, string, CallType> OnNewSearchQued;
    public Action<string, string, CallType> OnSearchFailed;
    public Action<string, string, CallType> SearchForceStopped;
    public Action<string, string, CallType, string> OnSearchEnd;

    /// <summary>
    /// True from the moment StartQuedCall launches Search until that call's response returns or
    /// StopSearch runs.
    /// </summary>
    private bool searchInProgress = false;

    #endregion

    #region cancellation token related code

    protected CancellationTokenSource cts;

    /// <summary>
    /// A cancelled CancellationTokenSource cannot be reset, so each enable starts a new one.
    /// </summary>
    protected void OnEnable()
    {
        this.cts = new CancellationTokenSource();
    }

    /// <summary>
    /// Cancellation is checked before sending, and again after the response only by the string
    /// POST. Requests already in flight on other paths still finish and return their text.
    /// </summary>
    protected void OnDisable()
    {
        this.cts.Cancel();
    }

    #endregion

    #region HTTP Requests
    /// <summary>
    /// HTTP GET Request
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    protected async Task<string> GET(string url)
    {
        // The token is read now, so a call made before StopSearch keeps the old, cancelled token.
        return await this.GET(url, this.cts.Token);
    }

    private async Task<string> GET(string url, CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
        {
            return null;
        }
        string response = null;
        using UnityWebRequest webRequest = UnityWebRequest.Get(url);
        // Applied once and then cleared, so a second request gets no custom headers unless they
        // are set again.
        if (requestHeaders.Count > 0)
        {
            foreach (KeyValuePair<string, string> entry in requestHeaders)
            {
                webRequest.SetRequestHeader(entry.Key, entry.Value);
            }
            requestHeaders.Clear();
        }
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();

        // On failure the status code and error are logged and null is returned instead of any
        // body.
        if (NetworkUtils.IsNetworkError(webRequest))
        {
            Debug.LogError($"Web request to url: {url} request failed, responseCode: {webRequest.responseCode} error: {webRequest.error}");
            webRequest.Dispose();
            return null;
        }
        else
        {
            response = webRequest.downloadHandler.text;
            Debug.Log("GET response string: " + response);
            webRequest.Dispose();
            return response;
        }
    }

    /// <summary>
    /// HTTP Delete Request
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    protected async Task<string> DELETE(string url)
    {
        return await this.DELETE(url, this.cts.Token);
    }

    private async Task<string> DELETE(string url, CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
        {
            return null;
        }
        
        string response = null;
        using UnityWebRequest webRequest = UnityWebRequest.Delete(url);

        // Same one-shot header handling as GET.
        if (requestHeaders.Count > 0)
        {
            foreach (KeyValuePair<string, string> entry in requestHeaders)
            {
                webRequest.SetRequestHeader(entry.Key, entry.Value);
            }
            requestHeaders.Clear();
        }
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();

        if (NetworkUtils.IsNetworkError(webRequest))
        {
            Debug.LogError($"Web request to url: {url} request failed, responseCode: {webRequest.responseCode} error: {webRequest.error}");
            webRequest.Dispose();
            return null;
        }
        else
        {
            response = webRequest.downloadHandler.text;
            Debug.Log("DELETE response string: " + response);
            webRequest.Dispose();
            return response;
        }
    }

    /// <summary>
    /// HTTP Patch Request
    /// </summary>
    /// <param name="url"></param>
    /// <param name="uploadContent"></param>
    /// <returns></returns>
    protected async Task<string> PATCH(string url, string uploadContent)
    {
        return await this.PATCH(url, uploadContent, this.cts.Token);
    }

    private async Task<string> PATCH(string url, string uploadContent, CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
        {
            return null;
        }
        
        string response = null;
        // UnityWebRequest has no PATCH factory, so method and url are set by hand.
        UnityWebRequest webRequest = new UnityWebRequest();
        webRequest.method = RequestQueries.METHOD_PATCH;
        webRequest.url = url;

        if (requestHeaders.Count > 0)
        {
            foreach (KeyValuePair<string, string> entry in requestHeaders)
            {
                webRequest.SetRequestHeader(entry.Key, entry.Value);
            }
            requestHeaders.Clear();
        }
        // A null uploadContent makes Encoding.GetBytes throw ArgumentNullException before anything
        // is sent.
        webRequest.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(uploadContent));
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();

        if (NetworkUtils.IsNetworkError(webRequest))
        {
            Debug.LogError($"Patching to url: {url} request failed, responseCode: {webRequest.responseCode} error: {webRequest.error}");
        }
        else
        {
            // Unlike GET, response stays null on failure and the request is disposed on both
            // paths.
            response = webRequest.downloadHandler?.text;
            Debug.Log("PATCH response string: " + response);
        }
        webRequest.Dispose();
        return response;
    }

    /// <summary>
    /// HTTP POST request to send data for Add/ Update Oppertutnities
    /// </summary>
    /// <param name="url"></param>
    /// <param name="query"></param>
    /// <returns></returns>
    protected async Task<string> POST(string url, string query)
    {
        return await this.POST(url, query, this.cts.Token);
    }


    private async Task<string> POST(string url, string query, CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
        {
            return null;
        }

        string response = null;
        UnityWebRequest webRequest = UnityWebRequest.Post(url, RequestQueries.METHOD_POST);

        if (requestHeaders.Count > 0)
        {
            foreach (KeyValuePair<string, string> entry in requestHeaders)
            {
                webRequest.SetRequestHeader(entry.Key, entry.Value);
            }
            requestHeaders.Clear();
        }
        // This raw UTF-8 body replaces whatever upload handler Post created above.
        webRequest.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(query));
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();

        // Only this overload re-checks after the response, so a StopSearch during a queued POST
        // yields null even if the server answered.
        if (ct.IsCancellationRequested)
        {
            Debug.Log($"Cancelled request  url: {url} (POST) with query: " + query);
            webRequest.Dispose();
            return null;
        }
        if (NetworkUtils.IsNetworkError(webRequest))
        {
            Debug.LogError($"Request : url: {url} request failed, responseCode: {webRequest.responseCode} error: {webRequest.error}\nQuery:{query}");
        }
        else
        {
            response = webRequest.downloadHandler.text;
            Debug.Log($" url: {url} (POST) with query: {query} \nresponse string: " + response);
        }
        webRequest.Dispose();
        return response;
    }

    /// <summary>
    /// HTTP POST request to send WWWForm Data
    /// </summary>
    /// <param name="url"></param>
    /// <param name="query"></param>
    /// <param name="boundary"></param>
    /// <returns></returns>
    protected async Task<string> POST(string url, WWWForm query, byte[] boundary)
    {
        return await this.POST(url, query, boundary, this.cts.Token);
    }


    private async Task<string> POST(string url, WWWForm wwwForm, byte[] boundary, CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
        {
            return null;
        }

        string response = null;
        using UnityWebRequest webRequest = UnityWebRequest.Post(url, wwwForm);

        if (requestHeaders.Count > 0)
        {
            foreach (KeyValuePair<string, string> entry in requestHeaders)
            {
                webRequest.SetRequestHeader(entry.Key, entry.Value);
            }
            requestHeaders.Clear();
        }

        webRequest.downloadHandler = new DownloadHandlerBuffer();
        // Logs the byte length of the encoded form body.
        Debug.Log($"Sending wwwForm with {wwwForm.data.Length} to {url}");
        await webRequest.SendWebRequest();

        if (NetworkUtils.IsNetworkError(webRequest))
        {
            Debug.LogError($"Request : url: {url} request failed, responseCode: {webRequest.responseCode} error: {webRequest.error}");
        }
        else
        {
            response = webRequest.downloadHandler.text;
            Debug.Log("POST response string: " + response);
        }
        webRequest.Dispose();
        return response;
    }

    #endregion

    #region searchQue

    /// <summary>
    /// Add search into the que and one que to be called
    /// </summary>
    /// <param name="url"></param>
    /// <param name="query"></param>
    /// <param name="callType"></param>
    public void StartQuedCall(string url, string query, CallType callType)
    {
        // The new entry is always appended first, so Search never reads an empty list.
        SearchInfo NewSearch = new SearchInfo(){url = url, query = query, type = callType};
        SearchQue.Add(NewSearch);
        Debug.Log($"add search to que url:{url}, \nquery: {query} ({callType})");

        // A call added while another runs is only recorded; the loop ends after the current call,
        // so it runs only if a later StartQuedCall finds the service idle, and then Search picks
        // the newest entry.
        if (!searchInProgress)
        {
            this.searchInProgress = true;
            // Search runs synchronously up to its first await, so its log and request start before
            // OnQueStart fires.
            Search();
            OnQueStart?.Invoke(url, query, callType);
        }

        OnNewSearchQued?.Invoke(url, query, callType);

    }

    /// <summary>
    /// async void: exceptions thrown inside are not observed by StartQuedCall.
    /// </summary>
    private async void Search()
    {
        while (this.searchInProgress)
        {
            SearchInfo SearchData = SearchQue[SearchQue.Count - 1];
            // Kept only for a type value outside the three handled cases.
            string response = "No Search";
            Debug.Log($"<color=#12D685>Initiating call {SearchData.url} ({SearchData.type}) </color>");

            switch (SearchData.type)
            {
                case CallType.GET:
                    response = await this.GET(SearchData.url);
                    break;
                case CallType.POST:
                    response = await this.POST(SearchData.url, SearchData.query);
                    break;
                case CallType.PATCH:
                    response = await this.PATCH(SearchData.url, SearchData.query);
                    break;
                default:
                    break;
            }
            // Cleared before OnSearchEnd so a handler can start another call through
            // StartQuedCall.
            this.searchInProgress = false;

            // response is null when the request failed or was cancelled before sending.
            this.OnSearchEnd?.Invoke(SearchData.url, SearchData.query, SearchData.type, response);
        }
    }

    #endregion

    #region calcellation token calls
    public void StopSearch()
    {
        // With an empty SearchQue this throws ArgumentOutOfRangeException; when idle it still
        // reports the last entry as failed.
        SearchInfo SearchData = SearchQue[SearchQue.Count - 1];
        Debug.Log($"Cancelling search. Currently at {SearchData.url} ({SearchData.type})");

        // The call in flight keeps awaiting; when it returns, Search invokes OnSearchEnd again for
        // the same entry, with null or the server text instead of string.Empty.
        cts.Cancel();
        cts = new CancellationTokenSource();
        this.searchInProgress = false;
        OnSearchFailed?.Invoke(SearchData.url, SearchData.query, SearchData.type);
        OnSearchEnd?.Invoke(SearchData.url, SearchData.query, SearchData.type, string.Empty);
    }

    #endregion

}
