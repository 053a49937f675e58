/*
 * Slides the registration form between two pages by animating its RectTransform's bottom offset
 * from -60 up to 420 and back. The outgoing subpanel is hidden before the slide and the incoming
 * one is shown after it. NextPage and PreviousPage each start a coroutine, while ResetToPageOne
 * restores page one instantly. The RectTransform is cached in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIRegistrationIndexController : MonoBehaviour
{
    private RectTransform rectTransform;

    private float pageOneBottom = -60f;
    private float pageTwoBottom = 420f;

    private float animationDuration = 0.2f;
    private float animationStep = 30f;

    //subpanels
    public GameObject companyInfoPanel;
    public GameObject rolePanel;

    private void Awake()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    public void ResetToPageOne()
    {
        rolePanel.SetActive(false);
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageOneBottom);
        companyInfoPanel.SetActive(true);
    }

    public void NextPage()
    {
        StartCoroutine(I_NextPage());
    }

    public void PreviousPage()
    {
        StartCoroutine(I_PreviousPage());
    }

    private IEnumerator I_NextPage()
    {
        // The 480-unit distance over 30-unit steps is 16 steps, so each wait is 0.2 / 16 = 0.0125
        // s.
        float stepDuration = animationDuration / ((pageTwoBottom - pageOneBottom) / animationStep);


        companyInfoPanel.SetActive(false);
        // The start position is forced to page one, so the slide always covers the full distance
        // from a known offset.
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageOneBottom);


        for (float i = 0; i < animationDuration; i += stepDuration)
        {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y + animationStep);

            yield return new WaitForSeconds(stepDuration);
        }
        // Snap to page two's exact offset after the stepped slide.
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageTwoBottom);

        rolePanel.SetActive(true);
        // Role toggles are cleared each time page two appears, so no role from an earlier visit
        // stays selected.
        rolePanel.GetComponentInChildren<ToggleGroup>().SetAllTogglesOff();
    }

    private IEnumerator I_PreviousPage()
    {
        float stepDuration = animationDuration / ((pageTwoBottom - pageOneBottom) / animationStep);
        
        rolePanel.SetActive(false);
        // As in I_NextPage, the start position is forced, here to page two, before sliding down by
        // 30 per step.
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageTwoBottom);

        for (float i = 0; i < animationDuration; i += stepDuration)
        {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y - animationStep);

            yield return new WaitForSeconds(stepDuration);
        }
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageOneBottom);

        companyInfoPanel.SetActive(true);
    }
}
