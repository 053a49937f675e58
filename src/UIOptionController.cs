/*
 * Builds a vertical list of answer toggles for one attribute. The first option reuses the
 * pre-placed defaultAnswer toggle, and each further option clones it under this transform. Layout
 * components are disabled while the list is built and re-enabled by a coroutine at the end of the
 * frame. Each toggle gets this controller in its Init. OnAnswerIsChanged asks the product series
 * options display to revalidate, and SetActiveToggleUI marks only one toggle as active.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

public class UIOptionController : MonoBehaviour
{
    public VerticalLayoutGroup VLGroup;
    public ContentSizeFitter contentSizeFitter;
    public TextMeshProUGUI attributeName;

    public long attributeId;
    public string attributeKey;

    public UIAttributeToggle defaultAnswer;
    private UIAttributeToggle[] answers;

    public UIAttributeToggle[] Answers { get { return answers; } }

    public void Init(string attributeName, long attributeId, string attributeKey, SeriesAttributeDataOptions[] options, bool isOption)
    {
        contentSizeFitter.enabled = false;
        VLGroup.enabled = false;
        this.attributeName.text = attributeName;
        this.attributeId = attributeId;
        this.attributeKey = attributeKey;
        List<UIAttributeToggle> m_list = new List<UIAttributeToggle>() { defaultAnswer };

        // Needs at least one option, since options[0] is read directly.
        defaultAnswer.Init(this, options[0].description, attributeId, options[0].id, attributeKey, isOption);
        for (int i = 1; i < options.Length; i++)
        {
            // Each clone copies the already initialised defaultAnswer and is then re-initialised
            // with its own option. For example, three options give defaultAnswer plus two clones,
            // and answers holds all three in option order.
            UIAttributeToggle toggle = Instantiate(defaultAnswer.gameObject, transform).GetComponent<UIAttributeToggle>();
            toggle.Init(this, options[i].description, attributeId, options[i].id, attributeKey, isOption);
            m_list.Add(toggle);
        }

        answers = m_list.ToArray();
        StartCoroutine(TempCoroutineToFixLayout());
    }

    private IEnumerator TempCoroutineToFixLayout()
    {
        // The fitter and group are re-enabled only after all clones exist, so the layout is
        // recalculated once with the full list.
        yield return new WaitForEndOfFrame();
        contentSizeFitter.enabled = true;
        VLGroup.enabled = true;
    }

    public void OnAnswerIsChanged(UIAttributeToggle toggle, bool isOn)
    {
        // Attribute ids 2 and 6 are passed as the finish case to ValidateDisplay.
        bool isFinish = toggle.attributeId == 2 || toggle.attributeId == 6;
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productSeriesOptions.ValidateDisplay(isFinish);
    }

    public void SetActiveToggleUI(UIAttributeToggle activeToggle)
    {
        for (int i = 0; i < answers.Length; i++)
        {
            // The toggles are compared by reference, so only the toggle that is the same object as
            // activeToggle gets the active visual.
            answers[i].SetToggleVisual(activeToggle == answers[i]);
        }
    }
}
