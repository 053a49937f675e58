/*
 * Fades two CanvasGroups when the application moves into or out of the states listed on this
 * component. Entering from an unlisted state fades IncludeFade in and ExcludeFade out, and leaving
 * fades them the other way. EnterState is subscribed to StateManager's enter callback while
 * enabled. It sets the target, progress and duration and restarts FadeUI, which waits the matching
 * delay once and then moves both alphas toward their targets each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UiTransition : MonoBehaviour
{
    DORRATECState previousState;

    [SerializeField] private List<DORRATECState> State = new List<DORRATECState>();
    [SerializeField] private CanvasGroup IncludeFade, ExcludeFade;
    [SerializeField, Range(0f, 10f)] float EnterDelay;
    [SerializeField, Range(0f, 10f)] float ExitDelay;

    [SerializeField, Range(0.01f, 4f)] float FadeInDuration = 0.4f;
    [SerializeField, Range(0.01f, 4f)] float FadeOutDuration = 0.4f;

    float endValue;
    float fadeDuration;
    float t;
    bool isCoroutineRunning = false;
    IEnumerator co;

    private void OnEnable()
    {
        co = FadeUI();
        StateManager.Instance.OnStateEnterCallback += EnterState;
    }

    private void OnDisable()
    {
        if (StateManager.Instance == null)
            return;
        StateManager.Instance.OnStateEnterCallback -= EnterState;
    }

    protected void EnterState(DORRATECState currentState)
    {
        // Moving between two listed states causes no fade, since both conditions need the previous
        // state to be on the other side of the list.
        if (State.Contains(currentState) && !State.Contains(previousState))
        {
            if (co != null)
            {
                StopCoroutine(co);
            }
            endValue = 1;
            t = 0;
            fadeDuration = FadeInDuration;

            StartCoroutine(co);
        }

        if (State.Contains(previousState) && !State.Contains(currentState))
        {
            if (co != null)
            {
                StopCoroutine(co);
            }
            endValue = 0;
            t = 0;
            fadeDuration = FadeOutDuration;

            StartCoroutine(co);
        }
        // Kept for the next call. Before the first call it holds the enum's default value.
        previousState = currentState;
    }

    public IEnumerator FadeUI()
    {
        while (t != fadeDuration)
        {
            // The delay runs once per fade, ExitDelay before fading out and EnterDelay before
            // fading in. After that, isCoroutineRunning blocks it until a group reaches its
            // target.
            if (!isCoroutineRunning)
            {
                if (endValue == 0)
                {
                    yield return new WaitForSeconds(ExitDelay);
                }
                else
                {
                    yield return new WaitForSeconds(EnterDelay);
                }
                isCoroutineRunning = true;
            }
            if (IncludeFade != null)
            {
                // Lerping from the current alpha by a growing t eases toward the target and
                // reaches it once t reaches 1. For example, with a 0.4 s duration at 60 frames per
                // second, t grows by about 0.042 a frame, which takes about 24 frames.
                float values = Mathf.Lerp(IncludeFade.alpha, endValue, t);
                IncludeFade.alpha = values;
                // The group takes input only at full opacity, so it stops taking clicks as soon as
                // a fade-out begins.
                IncludeFade.interactable = IncludeFade.alpha == 1;
                IncludeFade.blocksRaycasts = IncludeFade.alpha == 1;
                if (IncludeFade.alpha == endValue)
                {
                    isCoroutineRunning = false;
                    StopCoroutine(co);
                }
            }

            if (ExcludeFade != null)
            {
                // ExcludeFade aims for the opposite value, 1 minus endValue.
                float values2 = Mathf.Lerp(ExcludeFade.alpha, (endValue * -1) + 1, t);
                ExcludeFade.alpha = values2;
                ExcludeFade.interactable = ExcludeFade.alpha == 1;
                ExcludeFade.blocksRaycasts = ExcludeFade.alpha == 1;
                if (ExcludeFade.alpha == (endValue * -1) + 1)
                {
                    isCoroutineRunning = false;
                    StopCoroutine(co);
                }
            }

            yield return new WaitForEndOfFrame();
            // t is the elapsed fraction of fadeDuration, so the length of the fade does not depend
            // on frame rate.
            t += Time.deltaTime / fadeDuration;
        }
    }
}
