/*
 * Sends analytics events to an HTTP API as JSON. Start copies the API key into the shared request
 * body and starts a coroutine that fetches the public IP and then its location into locationData.
 * SendSimpleEvent builds an event, and SetupUpEvent stamps it with user, time, location and app
 * fields and queues it in jsonBody.events. Post then serializes the body, sends it and empties the
 * queue, so each SendSimpleEvent call posts one event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using DORRATEC.NetworkService;

//ref https://help.amplitude.com/hc/en-us/articles/115001361248#keys-for-the-event-object
//ref https://www.amplitude.com/blog/2016/05/16/unity-event-tracking
public class AmplitudeAnalyticsHandler : MonoBehaviour
{
    #region Public Variables

    public string baseURL = "https://api.amplitude.com/2/httpapi";
    public string APIKey;
    public AmplitudeJsonRequest jsonBody;
    public AmplitudeEvent lastEventFired;
    public Amplitude_LocationData locationData;

    #endregion

    #region Private Methods

    void Start()
    {
        jsonBody.api_key = APIKey;
        // Events sent before this lookup ends carry whatever locationData held at that moment.
        StartCoroutine(GetLocationData());
    }

    //converts the classes into json for us to send
    private string CreateURL()
    {
        // Newtonsoft.Json is used because Unity's JsonUtility cannot write the Dictionary in
        // event_properties; the returned string is the request body, not a URL.
        var jsonData = JsonConvert.SerializeObject(jsonBody);

        Debug.Log("<color=purple>Analyttics Event : </color>" + jsonData);
        return jsonData;
    }
    //Sends the JSON String to the URLthat is predefined earlier on
    private void Post()
    {
        // A raw upload handler sends the serialized JSON bytes unchanged as the body.
        UnityWebRequest request = new UnityWebRequest(baseURL, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(CreateURL());
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();

        request.SetRequestHeader("Content-Type", "application/json");

        request.SendWebRequest().completed += pOperation => {
            Debug.Log("<color=purple>Analyttics Event : </color> Response Code : Code : " + request.responseCode+" Error : "+request.error);
        };
        
        // The body bytes are already built, so clearing here does not affect this request; it
        // keeps later posts from resending these events.
        jsonBody.events.Clear();
    }
    
    //sets up the base event data
    private void SetupUpEvent(ref AmplitudeEvent amplitudeEvent)
    {
        print(RemoteDataService.Instance.GetEmail());
        // A null or empty email gives the placeholder user id and no EmailDomain property.
        if (string.IsNullOrEmpty(RemoteDataService.Instance.GetEmail()))
        {
            print("untracked user settting default");
            amplitudeEvent.user_id = "Untracked User";
        }
        else
        {
            amplitudeEvent.user_id = RemoteDataService.Instance.GetEmail();
            // The domain keeps the '@': if IndexOf finds it at index 4, Substring(4) returns the
            // '@' and everything after it.
            amplitudeEvent.event_properties.Add("EmailDomain",
                amplitudeEvent.user_id.Substring(amplitudeEvent.user_id.IndexOf('@')));
        }
            

        var dateCurrent = DateTime.Now.ToString();
        // time counts whole seconds since the Unix epoch, independent of time zone, while the Time
        // property holds the local clock as text.
        amplitudeEvent.time = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
        amplitudeEvent.country = locationData.country;
        amplitudeEvent.carrier = locationData.isp;
        amplitudeEvent.region = locationData.regionName;
        amplitudeEvent.city = locationData.city;
        amplitudeEvent.latitude = locationData.lat.ToString();
        amplitudeEvent.longitude = locationData.lon.ToString();
        amplitudeEvent.ip = locationData.query;
        amplitudeEvent.app_version = ApiConfig.VERSION;
        amplitudeEvent.platform = Application.platform.ToString();
        // Add throws if the caller's dictionary already contains DORRATECDomain, Time or EmailDomain.
        amplitudeEvent.event_properties.Add("DORRATECDomain",ApiConfig.ORIGIN);
        amplitudeEvent.event_properties.Add("Time",dateCurrent);
        amplitudeEvent.insert_id = Guid.NewGuid().ToString();
        //track last event
        lastEventFired = amplitudeEvent;
        
        // The event is queued by reference, so fields the caller sets after this call are still
        // serialized when Post runs.
        jsonBody.events.Add(amplitudeEvent);
    }
    
    //gets the location data of the user using the api
    private IEnumerator GetLocationData()
    {
        //request IP
        using (UnityWebRequest ipRequest = UnityWebRequest.Get("http://ipinfo.io/ip"))
        {
            yield return ipRequest.SendWebRequest();
            // Only connection-level failures stop here; a reply with an HTTP error status goes on
            // to the location request.
            if (ipRequest.isNetworkError)
            {
                Debug.Log("<color=purple>Analyttics Event : </color>" + ipRequest.error);
                // Without an IP, an event named No IP is posted at once, using whatever
                // locationData holds.
                SendSimpleEvent("No IP",new Dictionary<string, object>());
                yield break;
            }
            //request location using IP
            using (UnityWebRequest locationRequest =
                UnityWebRequest.Post("http://ip-api.com/json/", ipRequest.downloadHandler.text))
            {
                yield return locationRequest.SendWebRequest();
                if (locationRequest.isNetworkError)
                {
                    Debug.Log("<color=purple>Analyttics Event : </color>" + locationRequest.error);
                    yield break;
                }
                //put data into ref variable so we can use it in the JSON body
                locationData = JsonUtility.FromJson<Amplitude_LocationData>(locationRequest.downloadHandler.text);
            }
        }
    }

    #endregion

    #region Public Methods

    //basic event class 
    public void SendSimpleEvent(string eventName, Dictionary<string, object> eventParams)
    {
        var eventData = new AmplitudeEvent();
        // The caller's dictionary becomes the event's properties and gains the keys SetupUpEvent
        // adds, so it must not be null.
        eventData.event_properties = eventParams;
        SetupUpEvent(ref eventData);
        Debug.Log("<color=purple>Analyttics Event : </color> Defaults set");
        // event_type is set after queuing; this works because the queue holds this same object and
        // serializes it only in Post.
        eventData.event_type = eventName;
        Post();
    }

    //prints out all contents of the dictionary for easy debugging
    public void CheckDictionary(Dictionary<string, object> eventParams)
    {
        Debug.Log("<color=purple>Analyttics Event : </color> Event prop count :" + eventParams.Count);
        foreach (var eventParam in eventParams)
        {
            Debug.Log("<color=purple>Analyttics Event : </color> Key :" + eventParam.Key + " Value : " +
                      eventParam.Value?.ToString());
        }
    }

    #endregion
}
