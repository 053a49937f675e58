/*
 * Provides a string-keyed event bus on a single scene MonoBehaviour. Instance finds the component
 * lazily and runs Init, StartListening creates a UnityEvent per name on first use, and
 * TriggerEvent invokes that event. Unknown names are ignored on trigger and on stop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DemoEventManager : MonoBehaviour
{
    #region Singleton

    private static DemoEventManager instance;

    public static DemoEventManager Instance
    {
        get
        {
            // Unity's overloaded bool check also treats a destroyed component as missing, so the
            // next access searches the scene again.
            if (!instance)
            {
                instance = FindObjectOfType(typeof(DemoEventManager)) as DemoEventManager;

                if (!instance)
                {
                    Debug.LogError("Unable to find DemoEventManager");
                }
                else
                {
                    instance.Init();
                }
            }

            return instance;
        }
    }

    #endregion
    Dictionary<string, UnityEvent> eventDictionary;


    void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
    }

    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;

        // Goes through Instance so the first subscription can find and initialise the manager; the
        // else branch can then use the field directly.
        if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        // Reads the field rather than Instance, so unsubscribing never starts a scene search and
        // does nothing before the manager has been found.
        if (instance == null)
            return;

        UnityEvent thisEvent;

        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;

        if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}
