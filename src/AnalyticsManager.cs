/*
 * Keeps one persistent analytics component that sends each event both to Unity Analytics and to an
 * AmplitudeAnalyticsHandler, and raises a few events of its own. Awake keeps the first instance
 * across scene loads and destroys later copies. Init must run before any recordEvent unless the
 * handler was set in the inspector, since every overload calls through it. A language change from
 * LocalizationManager becomes a "Language Switched" event. RecordTimeEvent sends the load time
 * counted in Update, and quitting sends the session length measured from Awake.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;
    [SerializeField]
    private string startTimeStamp;


    [SerializeField]
    private AmplitudeAnalyticsHandler amplitudeAnalyticsHandler;
    [SerializeField]
    private float loadTimer;

    public bool startTimer;
    public bool record = true;
    private void Awake()
    {
        // Kept as text and parsed back in OnApplicationQuit, so it holds only what the default
        // date format prints.
        startTimeStamp = System.DateTime.Now.ToString();
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }
    private void OnEnable()
    {
        LocalizationManager.OnLanguageChange += LanguageSwitched;
    }

    private void OnDisable()
    {
        LocalizationManager.OnLanguageChange -= LanguageSwitched;
    }

    public void Init()
    {
        amplitudeAnalyticsHandler = GetComponent<AmplitudeAnalyticsHandler>();
    }

    public void LanguageSwitched()
    {
        var dictionary = new Dictionary<string, object>();
        dictionary.Add("Language", LocalizationManager.CurrentLanguage);
        recordEvent("Language Switched", dictionary);
    }

    private void Update()
    {
        if (startTimer)
        {
            // Counts only while other code keeps startTimer set; for example, 150 frames at 0.02 s
            // each leave loadTimer at 3.
            loadTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// loadTimer is reset here, so each timing starts from zero.
    /// </summary>
    public void RecordTimeEvent()
    {
        startTimer = false;
        float endTime = loadTimer;
        loadTimer = 0f;

        print("It took " + endTime.ToString() + " To load the drawing " );
        // The seconds go out as text through the string overload, so 3.25f is sent as "3.25".
        recordEvent("Spec Loaded","Load Time", endTime.ToString());
    }
    public void recordEvent(string eventName)
    {
        Debug.Log("<color=purple>Analyttics Event : </color>No data " + eventName);
        Analytics.CustomEvent(eventName);
        Analytics.FlushEvents();
        amplitudeAnalyticsHandler.SendSimpleEvent(eventName, new Dictionary<string, object>());
    }
    public void recordEvent(string eventName, Dictionary<string, object> eventParams)
    {
        Debug.Log("<color=purple>Analyttics Event : </color>Dictionary " + eventName);
        Analytics.CustomEvent(eventName, eventParams);
        Analytics.FlushEvents();
        amplitudeAnalyticsHandler.SendSimpleEvent(eventName, eventParams);
    }

    public void recordEvent(string eventName, string key, int value) {
        Debug.Log("<color=purple>Analyttics Event : </color>String int " + eventName);
        var dict = new Dictionary<string, object>();
        dict.Add(key, value);
        Analytics.CustomEvent(eventName, dict);
        amplitudeAnalyticsHandler.SendSimpleEvent(eventName, dict);
    }

    public void recordEvent(string eventName, string key, string value)
    {
        Debug.Log("<color=purple>Analyttics Event : </color> + string string"+ eventName);
        var dict = new Dictionary<string, object>();
        dict.Add(key, value);
        Analytics.CustomEvent(eventName, dict);
        amplitudeAnalyticsHandler.SendSimpleEvent(eventName, dict);
    }

    private void OnApplicationQuit()
    {
        print("Closing Applications");
        print(startTimeStamp);
        System.DateTime endTime = System.DateTime.Now;
        // The round trip through ToString and Parse cuts endTime to the same printed precision as
        // startTimeStamp, so parts of a second the start string never held don't skew the
        // difference.
        endTime = System.DateTime.Parse(endTime.ToString());
        System.TimeSpan totalDuration = endTime.Subtract(System.DateTime.Parse(startTimeStamp));
        // TimeSpan text reads hours:minutes:seconds; a 754-second session is sent as "00:12:34".
        recordEvent("Quit", "Application Session Time", totalDuration.ToString());
    }

}
