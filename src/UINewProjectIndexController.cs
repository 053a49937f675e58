/*
 * Animates the panel's RectTransform height between collapseHeight and expandHeight and switches
 * which child panel is shown. ResetToExpand and ResetToCollapse set the height at once, while
 * Expand and Collapse start coroutines that move the height by animationStep after each timed
 * wait. Expand shrinks the panel to collapseHeight and ends with collapsePanel shown; Collapse
 * grows it to expandHeight and ends with expandPanel shown. Awake must run before any of these,
 * since they all use the cached RectTransform.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class UINewProjectIndexController : MonoBehaviour
{
    public float expandHeight = 460;
    public float collapseHeight = 100;
    private float animationDuration = 0.2f;
    private float animationStep = 30;
    private RectTransform rectTransform;
    public GameObject expandPanel;
    public GameObject collapsePanel;

    public Scrollbar buildingInfoScrollbar;

    private void Awake()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
    }


    public void ResetToExpand(bool enable)
    {
        collapsePanel.SetActive(false);
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, expandHeight);
        expandPanel.SetActive(enable);
    }

    public void ResetToCollapse(bool enable)
    {
        collapsePanel.SetActive(false);
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, collapseHeight);
        expandPanel.SetActive(enable);
    }

    public void Expand(bool enable)
    {
        StartCoroutine(I_Expand(enable));
    }

    public void Collapse(bool enable)
    {
        StartCoroutine(I_Collapse(enable));
    }


    private IEnumerator I_Expand(bool enable)
    {
        // With the defaults, (460 - 100) / 30 gives 12 steps, so each wait is 0.2 / 12, about
        // 0.0167 s, and the loop covers 12 × 30 = 360 units; equal heights would make the divisor
        // zero, so stepDuration becomes infinite and the loop runs only once.
        float stepDuration = animationDuration / ((expandHeight - collapseHeight) / animationStep);
        expandPanel.SetActive(false);
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, expandHeight);
        for (float i = 0; i < animationDuration;)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y - (animationStep));

            transform.parent.GetComponent<VerticalLayoutGroup>().childScaleHeight = false;
            yield return new WaitForSeconds(stepDuration);
            transform.parent.GetComponent<VerticalLayoutGroup>().childScaleHeight = true;
            i += stepDuration;
        }
        // Adding stepDuration to a float counter can yield one step more or fewer than planned, so
        // the height is snapped to the exact target after the loop.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, collapseHeight);
        collapsePanel.SetActive(enable);
        // Only Expand resets the scrollbar, to its value of 1; Collapse leaves it unchanged.
        buildingInfoScrollbar.value = 1f;
    }


    private IEnumerator I_Collapse(bool enable)
    {
        float stepDuration = animationDuration / ((expandHeight - collapseHeight) / animationStep);
        collapsePanel.SetActive(false);
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, collapseHeight);
        for (float i = 0; i < animationDuration;)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + (animationStep));

            transform.parent.GetComponent<VerticalLayoutGroup>().childScaleHeight = false;
            yield return new WaitForSeconds(stepDuration);
            transform.parent.GetComponent<VerticalLayoutGroup>().childScaleHeight = true;
            i += stepDuration;
        }
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, expandHeight);
        expandPanel.SetActive(enable);
    }

}
