/*
 * Turns state names or DORRATECState values into StateManager trigger and bool calls. Trigger
 * names are the state plus "Trigger", bool names are "is" plus the state, and the string overloads
 * parse the name first.
 */
using UnityEngine;

public class StateChanger : MonoBehaviour
{
    public void EnterStateTrigger(string stateName)
    {
        if (DORRATEC.DorratecApplication.Instance.EnableDetailedDebugLogs)
            Debug.Log("Trigger " + stateName + " on " + this.gameObject.name);
        EnterStateTrigger(stringToState(stateName));
    }
    public void EnterStateTrigger(DORRATECState newState)
    {
        // Skips the trigger when layer 0 is already in that state, so a repeated request does not
        // leave a trigger set on the Animator.
        if (StateManager.Instance.isCurrentState(newState))
            return;
        StateManager.Instance.SetTrigger(newState.ToString() + "Trigger");
    }

    public void EnableStateBool(string stateName)
    {
        if (DORRATEC.DorratecApplication.Instance.EnableDetailedDebugLogs)
            Debug.Log("Enable bool " + stateName + " on " + this.gameObject.name);
        EnterStateBool(stringToState(stateName));
    }
    public void EnterStateBool(DORRATECState newState)
    {
        StateManager.Instance.EnableBool(string.Format("is{0}", newState));
    }

    public void DisableStateBool(string stateName)
    {
        if (DORRATEC.DorratecApplication.Instance.EnableDetailedDebugLogs)
            Debug.Log("Disable bool " + stateName + " on " + this.gameObject.name);
        ExitStateBool(stringToState(stateName));
    }
    public void ExitStateBool(DORRATECState newState)
    {
        StateManager.Instance.DisableBool(string.Format("is{0}", newState));
    }

    /// <summary>
    /// Enum.IsDefined matches exact, case-sensitive member names. An unknown name logs and falls
    /// back to Init, so the caller then acts on Init instead.
    /// </summary>
    DORRATECState stringToState(string stateName)
    {
        if (System.Enum.IsDefined(typeof(DORRATECState), stateName))
        {
            return ((DORRATECState)System.Enum.Parse(typeof(DORRATECState), stateName));
        }
        else
        {
            Debug.Log("<color=orange>" + this.gameObject.name + " can't find " + stateName + " from the list of states");
            return DORRATECState.Init;
        }
    }
}
