/*
 * Sends eventName to AnalyticsManager.instance when the Button on this object is clicked, if there
 * is one, and on every enable when onEnable is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsController : MonoBehaviour
{
    public string eventName;
    public bool onEnable;

    void Start()
    {
        Button btn = GetComponent<Button>();
        if(btn != null)
            btn.onClick.AddListener(recordEvent);
    }

    public void recordEvent()
    {
        AnalyticsManager.instance.recordEvent(eventName);
    }

    private void OnEnable()
    {
        if(onEnable)
            AnalyticsManager.instance.recordEvent(eventName);
    }
}
