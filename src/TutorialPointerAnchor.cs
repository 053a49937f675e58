/*
 * While enabled, listens for tutorial pointer events and, for steps in its Steps list, has
 * TutorialManager move the shared pointer under this transform at the given local position.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialPointerAnchor : MonoBehaviour
{
    public List<int> Steps;

    void OnEnable()
    {
        TutorialManager.Instance.OnTutorialStepPointer += OnStepChange;
    }

    private void OnDisable()
    {
        TutorialManager.Instance.OnTutorialStepPointer -= OnStepChange;
    }

    protected void OnStepChange(int step, Vector3 pos)
    {
        if (Steps.Contains(step))
        {
            TutorialManager.Instance.SetPointer(step, pos,  transform);
        }
    }
}
