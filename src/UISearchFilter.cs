/*
 * Shows one active search filter as a label made of the filter type, a separator glyph and the
 * selected value, and holds the FilterData behind it. SetText takes either a whole FilterData or
 * free search text, and strips rich text tags in both cases. RemoveFilter hands the FilterData to
 * the search results controller to drop it.
 */
using UnityEngine;
using TMPro;
 using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ProductResult = TaltaTia.Remote.Types.ProductResult;
using SeriesResult = TaltaTia.Remote.Types.SeriesResult;
using DORRATEC;
using RS = DORRATEC.NetworkService.RequestQueries;

public class UISearchFilter : MonoBehaviour
{
    public TextMeshProUGUI filter;

    public FilterData filterData;

    public Image[] imagesToActiave; //the dropdown and x buttons


    public void ClearValue()
    {
        // After clearing, the label shows only the type and separator glyph.
        filterData.selectedFilterLabel = String.Empty;
        filterData.selectedFilterValue = String.Empty;
        filter.text = $"{filterData.filterTypeLabel} \uF054";
    }

    public void SetText(FilterData selectedFilter)
    {
        filterData = selectedFilter;
        // selectedFilter and filterData are the same object, so the caller's FilterData gets the
        // stripped label too.
        selectedFilter.selectedFilterLabel = RemoveRichText(selectedFilter.selectedFilterLabel);

        string frontName = $"{filterData.filterTypeLabel} \uF054 {filterData.selectedFilterLabel}";

        filter.text = frontName;
    }

    public void SetText(string searchValue)
    {
        // Free text becomes both the value and the label, so the two always match after this call.
        filterData.selectedFilterValue = RemoveRichText(searchValue);
        filterData.selectedFilterLabel = filterData.selectedFilterValue;
        string frontName = $"{filterData.filterTypeLabel} \uF054 {filterData.selectedFilterLabel}";

        filter.text = frontName;
    }

    /// <summary>
    /// Drops every character from a '&lt;' through the next '&gt;'. For example,
    /// "&lt;b&gt;Oak&lt;/b&gt;" gives "Oak", and "a&lt;b" gives "a" because an unclosed tag drops
    /// the rest. Null or empty input returns "".
    /// </summary>
    private string RemoveRichText(string originalText)
    {
        if (string.IsNullOrEmpty(originalText))
        {
            return "";
        }

        string tempString = "";
        bool inBrackets = false;

        for (int i = 0; i < originalText.Length; i++)
        {
            char c = originalText[i];
            if (inBrackets)
            {
                if (c == '>')
                {
                    inBrackets = false;
                }
            }
            else
            {
                if (c == '<')
                {
                    inBrackets = true;
                }
                else
                {
                    tempString = tempString + c;
                }
            }
        }

        return tempString;
    }

    public void SetUpImages() //activate the images
    {
        // An unset or empty array leaves nothing to enable.
        if (imagesToActiave == null || imagesToActiave.Length == 0)
        {
            return;
        }

        for (int i = 0; i < imagesToActiave.Length; i++)
        {
            imagesToActiave[i].enabled = true;
        }
    }

    public void RemoveFilter()
    {
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.RemoveFilter(filterData);
    }

    public class FilterData
    {
        public string filterTypeValue;
        public string filterTypeLabel;
        public string selectedFilterValue;
        public string selectedFilterLabel;
    }
}
