/*
 * Repeatedly pings a fixed address and turns the round-trip time into a connection status for the
 * UI. Start begins the loop. Each pass shows a waiting message, waits for the ping or for
 * checkInterval seconds, picks a status band, waits checkInterval again and restarts through
 * CheckInternetConnection. That method first stops every coroutine on this component, so calling
 * it from outside restarts the cycle instead of running a second one. The last status is kept so
 * that a language change can send it to UIManager again.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;
using DORRATEC;

public class ConnectivityChecker : MonoBehaviour
{
    public float checkInterval;

    public bool isConnected;

    private LocalizedString connectionStatusText;

    private static ConnectivityChecker instance;

    public static ConnectivityChecker Instance
    {
        get
        {
            // Finds the scene object on first use if Awake has not set it yet; Awake always
            // overwrites it with the newest instance.
            if(instance == null)
            {
                instance = FindObjectOfType<ConnectivityChecker>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        LocalizationManager.OnLanguageChange += UpdateConnectionTexT;
    }

    private void OnDisable()
    {
        LocalizationManager.OnLanguageChange -= UpdateConnectionTexT;
    }

    void Start()
    {
        CheckInternetConnection();
    }

    private void UpdateConnectionTexT()
    {
        UIManager.Instance.UpdateConnectionStatusText(connectionStatusText);
    }


    public void CheckInternetConnection()
    {
        StopAllCoroutines();
        StartCoroutine(I_CheckInternetConnection());
    }

    IEnumerator I_CheckInternetConnection()
    {
        connectionStatusText = "Trying to connect...";

        // Create a ping to Google's DNS server
        Ping ping = new Ping("8.8.8.8");

        // Wait until the ping is complete or a specified timeout is reached
        Debug.Log("Pinging 8.8.8.8");
        UIManager.Instance.UpdateConnectionStatusText(connectionStatusText);
        // The check interval doubles as the timeout; the wait ends when the ping reports done or it elapses.
        float pingStartTime = Time.time;
        // With checkInterval at zero the condition is true at once, so a ping that hasn't finished
        // counts as no connection.
        yield return new WaitUntil(() => ping.isDone || Time.time - pingStartTime >= checkInterval);

        Debug.Log(string.Format("Time: {0} ms", ping.time));

        // Check if the ping was successful
        if (!ping.isDone || ping.time < 0)
        {
            connectionStatusText = "No connection";
            isConnected = false;
        }

        // Check connection speed
        else if (ping.time < 30)
        {
            // For example, a 42 ms ping fails this band and lands on "Average connection", and a
            // ping of exactly 30 ms does too.
            connectionStatusText = "Excellent connection";
            isConnected = true;
        }

        else if (ping.time < 50)
        {
            connectionStatusText = "Average connection";
            isConnected = true;
        }

        else if (ping.time < 100)
        {
            connectionStatusText = "Below average connection";
            isConnected = true;
        }

        else if (ping.time < 500)
        {
            connectionStatusText = "Slow connection";
            isConnected = true;
        }

        else
        {
            connectionStatusText = "Very slow connection";
            isConnected = true;
        }

        UIManager.Instance.UpdateConnectionStatusText(connectionStatusText);
        UIManager.Instance.ToggleConnectionImages(isConnected);

        yield return new WaitForSeconds(checkInterval);

        CheckInternetConnection();
    }
}
