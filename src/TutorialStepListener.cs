/*
 * Exposes the listed tutorial steps as an Inspector UnityEvent that is invoked on each of them.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialStepListener : TutorialEventHook
{
    public UnityEvent OnStep;

    protected override void TutorialStep()
    {
        OnStep?.Invoke();
    }
}
