/*
 * Fills one FAQ entry and opens or closes its answer: setup puts the white-label name into the
 * question and answer and joins the entry's toggle to a shared group. Toggling shows or hides the
 * answer's parent and flips the arrow. A coroutine then hides the entry for two frames while it
 * changes the content size fitter and the parent layout, so the list recalculates its size.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UICustomerSupportFAQItem : MonoBehaviour
{
    public TMP_Text questionText;
    public TMP_Text answerText;
    public RectTransform arrow;

    public void SetQuestionInfo(string question, string answer, ToggleGroup toggleGroup)
    {
        questionText.text = WhiteLabelConfig.SetWhiteLabelName(question);
        answerText.text = WhiteLabelConfig.SetWhiteLabelName(answer);
        // Sharing one ToggleGroup lets the group control which entries are on together.
        GetComponent<Toggle>().group = toggleGroup;
    }

    public void OnToggleAnswer(bool show)
    {
        answerText.transform.parent.gameObject.SetActive(show);
        // Rotating 180 degrees about X turns the arrow upside down while the answer is open.
        arrow.localRotation = show ? Quaternion.Euler(180, 0, 0) : Quaternion.identity;
        StartCoroutine(I_HackyFix());
    }

    IEnumerator I_HackyFix()
    {
        var cg = GetComponent<CanvasGroup>();
        // The entry is made invisible while its size changes over the next two frames.
        cg.alpha = 0;
        var csf = GetComponent<ContentSizeFitter>();
        var vlg = transform.parent.GetComponent<VerticalLayoutGroup>();
        csf.verticalFit = ContentSizeFitter.FitMode.MinSize;
        yield return new WaitForEndOfFrame();
        // Flipping the parent's width setting and flipping it back a frame later forces the
        // vertical layout to recalculate, and leaves the setting as it was.
        vlg.childForceExpandWidth = !vlg.childForceExpandWidth;
        // Switching the fitter from MinSize back to PreferredSize makes it apply the new height of
        // the shown or hidden answer.
        csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        yield return new WaitForEndOfFrame();
        vlg.childForceExpandWidth = !vlg.childForceExpandWidth;
        cg.alpha = 1;
    }
}
