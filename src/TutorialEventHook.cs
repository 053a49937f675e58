/*
 * Base class for tutorial step reactions: while enabled, it subscribes to TutorialManager's
 * OnTutorialStep and calls the subclass's TutorialStep only for steps listed in Steps.
 * StopTutorial broadcasts -1, which reaches TutorialStep only if Steps lists it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TutorialEventHook : MonoBehaviour
{
    public List<int> Steps;

    protected abstract void TutorialStep();

    private void OnEnable()
    {
        TutorialManager.Instance.OnTutorialStep += OnTutorialStep;
    }

    private void OnDisable()
    {
        // The null check lets the unsubscribe be skipped when the manager can no longer be found.
        if (TutorialManager.Instance != null)
        {
            TutorialManager.Instance.OnTutorialStep -= OnTutorialStep;
        }
    }

    protected void OnTutorialStep(int step)
    {
        if (Steps.Contains(step))
        {
            TutorialStep();
        }
    }
}
