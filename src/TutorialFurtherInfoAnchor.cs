/*
 * While enabled, listens for further-explanation events and, for steps in its Steps list, forwards
 * every argument plus this transform to SetFurtherInfo, which shows or hides the panel and places
 * it here.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFurtherInfoAnchor : MonoBehaviour
{
    public List<int> Steps;

    private void OnEnable()
    {
        TutorialManager.Instance.OnTutorialStepFurtherExplanation += OnStepChange;
    }

    private void OnDisable()
    {
        TutorialManager.Instance.OnTutorialStepFurtherExplanation -= OnStepChange;
    }

    protected void OnStepChange(int step, bool isActive, Sprite image, string title, string text, float size, Vector3 pos, bool leftChevron, bool upChevron, bool rightChevron)
    {
        if (Steps.Contains(step))
        {
            TutorialManager.Instance.SetFurtherInfo(step, isActive, image, title, text, size, pos, transform, leftChevron, upChevron, rightChevron);
        }
    }
}
