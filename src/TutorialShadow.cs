/*
 * Shows its Image only on the tutorial steps listed in Steps and hides it on every other step,
 * including the -1 broadcast on stop. It starts hidden whenever it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialShadow : MonoBehaviour
{
    public List<int> Steps;

    private Image img;

    private void OnEnable()
    {
        img = GetComponent<Image>();
        img.enabled = false;
        TutorialManager.Instance.OnTutorialStep += OnStepChange;
    }

    private void OnDisable()
    {
        TutorialManager.Instance.OnTutorialStep -= OnStepChange;
    }

    protected void OnStepChange(int step)
    {
        img.enabled = Steps.Contains(step);
    }
}
