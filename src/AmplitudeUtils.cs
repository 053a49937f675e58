/*
 * Defines the shapes of the analytics request body, of each event in it, and of the location reply
 * that the handler parses with JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Format for Amplitude JSON payload
[Serializable]
public class AmplitudeJsonRequest
{
    public string api_key;
    /// <summary>
    /// Holds only the events queued since the last Post, which clears it after each send.
    /// </summary>
    public List<AmplitudeEvent> events;
}

//Data for the location 
[Serializable]
public class Amplitude_LocationData
{
    public string query;
 public string status;
 public string country;
 public string countryCode;
 public string region;
 public string regionName;
 public string city;
 public string zip;
 public double lat;
 public double lon;
 public string timezone;
 public string isp;
 public string org;
 /// <summary>
 /// The @ prefix lets the keyword as serve as a field name matching a JSON key named as.
 /// </summary>
 public string @as;
}

//All the vaiblets that make up an Event
[Serializable]
public class AmplitudeEvent
{
    public string user_id = null;
    public string event_type = null;
    public long time = 0;
    public string app_version= null;
    public string platform= null;
    public string carrier= null;
    public string country= null;
    public string region= null;
    public string city= null;
    public string latitude= null;
    public string longitude= null;
    public string ip= null;
    /// <summary>
    /// SendSimpleEvent replaces this empty dictionary with the caller's.
    /// </summary>
    public Dictionary<string, object> event_properties = new Dictionary<string, object>();
    public string insert_id;
}
