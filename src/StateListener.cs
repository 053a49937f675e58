using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Invokes its events when any listed state is entered or exited.
/// </summary>
public class StateListener : MonoBehaviour
{
    //This is more of a pub/sub on states changing
    public List<DORRATECState> State = new List<DORRATECState>();
    
    //We need a state listener that tells us when a state is entered and
    //Invokes the actions/methods being passed console once
    public UnityEvent OnStateEnter, OnStateExit;
    public void EnterState(DORRATECState currentState)
    {
        if (State.Contains(currentState))
        {
            OnStateEnter?.Invoke();
        }
    }

    //Exit State class
    public void ExitState(DORRATECState currentState)
    {
        if (State.Contains(currentState))
        {
            OnStateExit?.Invoke();
        }
    }
}
