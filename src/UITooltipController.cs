/*
 * Hover trigger for the shared tooltip on one UI element. Entering starts a delayed coroutine that
 * fills in the text, waits, then anchors the tooltip at the mouse. Leaving or clicking cancels any
 * pending show and fades a visible tooltip. At most one show is pending per element, because every
 * entry point stops all coroutines first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;
using System.Collections;

public class UITooltipController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Space(10)]
    public UITooltip tooltip;

    [Space(10)]
    [TextArea(2, 5)]
    public string tooltipText;
    public bool isLocalized;
    public LocalizedString localizedString;

    RectTransform tooltipTransform;
    UnityEngine.UI.HorizontalLayoutGroup layoutGroup;
    public TMPro.TMP_Text textToShow;

    void Start()
    {
        // FindObjectsOfTypeAll also returns inactive objects, which matters because the tooltip
        // deactivates itself in Awake; at least one tooltip must exist.
        if (tooltip == null)
            tooltip = Resources.FindObjectsOfTypeAll<UITooltip>()[0];

        // find text
        if (string.IsNullOrEmpty(tooltipText) && textToShow == null)
        {
            textToShow = GetComponent<TMPro.TMP_Text>();
        }

        // set up pivot values
        tooltipTransform = tooltip.gameObject.GetComponent<RectTransform>();
        layoutGroup = tooltip.gameObject.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>();


    }

    public void ShowTooltip()
    {
        StopAllCoroutines();
        StartCoroutine(I_ShowTooltipWithDelay());
    }

    IEnumerator I_ShowTooltipWithDelay()
    {
        if(isLocalized)
        {
            // Overwrites the tooltipText field, so the localized text persists for later shows.
            tooltipText = localizedString;
        }
        tooltip.tooltipText.text = tooltipText;

        // if tooltip text empty, use things text
        if (string.IsNullOrEmpty(tooltipText) && textToShow != null)
        {
            tooltip.tooltipText.text = textToShow.text;
        }


        yield return new WaitForSeconds(tooltip.delayBeforeTooltip);
        Vector2 vec = Input.mousePosition;

        // x 0 = left 
        // x 1 = right 
        float x = vec.x > 0 && vec.x < Screen.width * 0.5f ? 0 : 1;
        // y 0 = bottom
        // y 1 = top
        float y = vec.y > 0 && vec.y < Screen.height * 0.925f ? 0 : 1;
        // Picks the pivot corner from the mouse: x is 0 left of mid-screen, and y is 0 below 92.5%
        // of the screen height. On a 1920x1080 screen at (1500, 1050), x = 1 and y = 1, so the
        // tooltip hangs down and left from the cursor. A coordinate of exactly 0 also yields 1.
        Vector2 pivotvec = new Vector2(x, y);
        layoutGroup.childAlignment = x > 0 ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
        // update 
        tooltipTransform.anchorMin = pivotvec;
        tooltipTransform.anchorMax = pivotvec;
        tooltipTransform.pivot = pivotvec;

        tooltipTransform.position = vec;
        tooltip.gameObject.SetActive(true);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopAllCoroutines();
        if (tooltip.gameObject.activeInHierarchy)
        {
            tooltip.Hide();
        }
    }

    // clicked
    public void OnPointerClick(PointerEventData eventData)
    {
        StopAllCoroutines();
        if (tooltip.gameObject.activeInHierarchy)
        {
            tooltip.Hide();
        }
    }
}
