/*
 * Wraps the Animator that serves as the layer-0 state machine. Callers set its triggers and bools,
 * and state behaviours report entries and exits through the two callbacks. This component passes
 * those callbacks on to every StateListener found at Start, so listeners created after Start are
 * not notified.
 */
using System;
using UnityEngine;

public class StateManager : MonoBehaviour
{
    //This is an array of all the existing state listeners
    StateListener[] stateListeners;
    public Animator stateMachine;

    string lastTrigger;

    private static StateManager instance;
    public static StateManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<StateManager>();
            }
            return instance;
        }
    }

    public Action<DORRATECState> OnStateEnterCallback;
    public Action<DORRATECState> OnStateExitCallback;
    
    void Start()
    {
        // Forces layer 0 into the Init state at startup, before the listeners are collected.
        stateMachine.Play("Init", 0);
        //Find all the state listeners that exist
        stateListeners = FindObjectsOfType<StateListener>();
    }

    public bool isCurrentState(DORRATECState state)
    {
        // Compares the name of the current layer-0 state with the enum name. During a transition,
        // Unity still reports the source state.
        return stateMachine.GetCurrentAnimatorStateInfo(0).IsName(state.ToString());
    }

    private void OnEnable()
    {
        OnStateEnterCallback += OnStateEnterListeners;
        OnStateExitCallback += OnStateExitListeners;
    }

    private void OnDisable()
    {
        OnStateEnterCallback -= OnStateEnterListeners;
        OnStateExitCallback -= OnStateExitListeners;
    }

    //Toggle bool for the animator to update callbacks
    public void RefreshMissingExitSubs()
    {
        // Toggling enabled runs OnDisable and then OnEnable, which removes and re-adds the two
        // listener handlers so each is subscribed once.
        enabled = false;
        enabled = true;
    }
    
    protected void OnStateEnterListeners(DORRATECState state)
    {
        foreach (StateListener stateListener in stateListeners)
            stateListener.EnterState(state);
    }
    
    protected void OnStateExitListeners(DORRATECState state)
    {
        Debug.Log(string.Format("Calling {0} exit state!", stateListeners.Length));
        foreach (StateListener stateListener in stateListeners)
            stateListener.ExitState(state);
    }

    public void EnterStateTrigger(DORRATECState newState)
    {
        SetTrigger(newState.ToString() + "Trigger");
    }
    public void SetTrigger(string triggerName)
    {
        Debug.Log("Set trigger: " + triggerName);
        stateMachine.SetTrigger(triggerName);
        lastTrigger = triggerName;
        // Every trigger adds TriggerCleanup to the exit callback, and it removes itself on the
        // next reported exit. Two triggers before an exit add it twice, and both copies run on
        // that exit.
        OnStateExitCallback += TriggerCleanup;
    }

    public void EnterStateBool(DORRATECState newState)
    {
        EnableBool(string.Format("is{0}", newState));
    }
    public void ExitStateBool(DORRATECState newState)
    {
        DisableBool(string.Format("is{0}", newState));
    }
    public void EnableBool(string boolName)
    {
        stateMachine.SetBool(boolName, true);
    }
    public void DisableBool(string boolName)
    {
        stateMachine.SetBool(boolName, false);
    }

    /// <summary>
    /// Changes made to the callback inside this handler do not affect the invocation already under
    /// way, since a delegate call uses its invocation list as it stood when called.
    /// </summary>
    protected void TriggerCleanup(DORRATECState state)
    {
        OnStateExitCallback -= TriggerCleanup;
        RefreshMissingExitSubs();
    }
}
