/*
 * Relays every tutorial step number from TutorialManager's OnTutorialStep to an inspector
 * UnityEvent, subscribed only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialAllStepListener : MonoBehaviour
{
    public UnityEvent<int> OnStep;
    private void OnEnable()
    {
        TutorialManager.Instance.OnTutorialStep += OnTutorialStep;
    }

    private void OnDisable()
    {
        if (TutorialManager.Instance != null)
            TutorialManager.Instance.OnTutorialStep -= OnTutorialStep;
    }

    protected void OnTutorialStep(int step)
    {
        OnStep?.Invoke(step);
    }
}
