/*
 * While enabled, listens for tutorial card events and, for steps in its Steps list, has
 * TutorialManager move the card under this transform with the given text, size and position.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialCardAnchor : MonoBehaviour
{
    public List<int> Steps;

    private void OnEnable()
    {
        TutorialManager.Instance.OnTutorialStepCard += OnStepChange;
    }

    private void OnDisable()
    {
        TutorialManager.Instance.OnTutorialStepCard -= OnStepChange;
    }

    protected void OnStepChange(int step, string text, Vector2 size, Vector3 pos)
    {
        if (Steps.Contains(step))
        {
            TutorialManager.Instance.SetCard(step, text, size, pos, transform);
        }
    }
}
