/*
 * Fades a list of images to transparent after a delay and then deactivates them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIFade : MonoBehaviour
{
    [SerializeField]
    [Range(0.01f, 4f)]
    float FadeDuration = 0.4f;
    [SerializeField]
    [Range(0f, 10f)]
    float FadeDelay = 0.2f;
    public List<Image> fadeImg = new List<Image>();
    float t = 0;
    private bool isCoroutineRunning;
    private IEnumerator co;

    private void OnEnable()
    {
        // A new enumerator is made on each enable, and StartFade runs that one.
        co = FadeUI();
    }

    public void StartFade()
    {
        t = 0;
        StartCoroutine(co);
    }

    /// <summary>
    /// After the FadeDelay wait, each frame moves every image's alpha the fraction t of the way to
    /// zero, and t grows by deltaTime / FadeDuration; e.g. at t = 0.5 an alpha of 0.8 becomes 0.4.
    /// Once t reaches 1 the lerp gives 0, and as soon as the first image reaches 0 all the images
    /// are deactivated and the coroutine is stopped.
    /// </summary>
    protected IEnumerator FadeUI()
    {
        while (t != FadeDuration)
        {
            if (!isCoroutineRunning)
            {
                yield return new WaitForSeconds(FadeDelay);
                isCoroutineRunning = true;
            }
            if (fadeImg.Count > 0)
            {
                for (int i = 0; i < fadeImg.Count; i++)
                {
                    fadeImg[i].color = new Color(fadeImg[i].color.r, fadeImg[i].color.g, fadeImg[i].color.b, Mathf.Lerp(fadeImg[i].color.a, 0, t));
                }
                if (fadeImg[0].color.a == 0)
                {
                    isCoroutineRunning = false;
                    StopCoroutine(co);
                    for (int i = 0; i < fadeImg.Count; i++)
                    {
                        fadeImg[i].gameObject.SetActive(false);
                    }
                }
            }
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime / FadeDuration;
        }
    }
}
