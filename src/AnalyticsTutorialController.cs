/*
 * Sends eventName with the step number under key "Step" each time TutorialManager reports a
 * tutorial step while this component is enabled.
 */
using UnityEngine;
public class AnalyticsTutorialController : MonoBehaviour
{
    public string eventName = "Tutorial_Step";

    private void OnEnable()
    {
        TutorialManager.Instance.OnTutorialStep += OnTutorialStepChange;
    }

    private void OnDisable()
    {
        TutorialManager.Instance.OnTutorialStep -= OnTutorialStepChange;
    }

    public void OnTutorialStepChange(int step)
    {
        AnalyticsManager.instance.recordEvent(eventName, "Step", step);
    }
}
