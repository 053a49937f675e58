/*
 * Alternately fires an activate and a deactivate event on key presses, with a half-second cooldown
 * between toggles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class HotKeyEvents : MonoBehaviour
{
    public KeyCode keycode = KeyCode.H;
    public UnityEvent ActivateEvent;
    public UnityEvent DeactivateEvent;

    bool currentState; //start out false. (normal state)
    bool cooldown;
    // Update is called once per frame
    void Update()
    {

        if (Input.GetKey(keycode) && !cooldown)
        {
            // The coroutine flips currentState before its first yield, so the check below sees the
            // new state: the first press fires ActivateEvent, the next DeactivateEvent, and
            // holding the key toggles again every 0.5 s.
            StartCoroutine(ToggleEvent());
            if (currentState) // true // activate actions
            {
                ActivateEvent.Invoke();
            }
            else //false // Deactivate actions
            {
                DeactivateEvent.Invoke();
            }
        }

    }

    IEnumerator ToggleEvent()
    {
        cooldown = true;
        currentState = !currentState;
        yield return new WaitForSeconds(0.5f);
        cooldown = false;
    }
}
