/*
 * Shows one category filter of the product catalog search as a group of toggles, one per value.
 * Init reuses the toggle set up in the scene for the first value and clones it for the rest, so
 * optionsToggle[i] lines up with filterData.values[i], and the methods here find each value by
 * that index. Toggles changed by the user become UISearchFilter.FilterData entries that are added
 * to or removed from the catalog's search results controller. The other SetFilter and
 * DeselectAllFilters can change toggles without notifying listeners.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;

public class UIFilterOption : MonoBehaviour
{
    const bool showDebugLog = false;
    public TextMeshProUGUI FilterTypeDisplay;

    public Toggle firstFilter;
    public TextMeshProUGUI firstFilterLabel;

    public GridLayoutGroup layoutGroup;

    public CategoryFilterResult filterData; 
    List<Toggle> optionsToggle = new List<Toggle>();
    List<TextMeshProUGUI> optionsText = new List<TextMeshProUGUI>();

    /// <summary>
    /// A filter with no label or no values clears the option list and returns without storing the
    /// data. Otherwise the old clones are removed before rebuilding; e.g. three values give the
    /// first toggle plus two clones placed under the same parent.
    /// </summary>
    public async void Init(CategoryFilterResult categoryFilter)
    {
        if (string.IsNullOrEmpty(categoryFilter.label) || categoryFilter.values.Length == 0)
        {
            FilterTypeDisplay.text = string.Empty;
            ClearAllFilterOptions();
            return;
        }
        filterData = categoryFilter;

        FilterTypeDisplay.text = (categoryFilter.label);

        ClearAllFilterOptions();

        //first option is always shown and needs to be preset in inspector
        firstFilter.isOn = false;
        optionsToggle.Add(firstFilter);
        optionsText.Add(firstFilterLabel);
        firstFilterLabel.text = categoryFilter.values[0].label;

        for (int i = 1; i < categoryFilter.values.Length; i++)
        {
            var attrib = Instantiate(firstFilter.gameObject, firstFilter.transform.parent);
            var toggle = attrib.GetComponent<Toggle>();
            var label = attrib.GetComponentInChildren<TextMeshProUGUI>();
            optionsToggle.Add(toggle);
            optionsText.Add(label);
            label.text = categoryFilter.values[i].label;
        }
        gameObject.SetActive(true);
        layoutGroup.enabled = true;
    }

    /// <summary>
    /// Called with the toggle that changed: its index picks the value, and its new isOn decides
    /// whether the filter is added to or removed from the search.
    /// </summary>
    public void SetFilter(Toggle selectedToggle)
    {
        for (int i = 0; i < optionsToggle.Count; i++)
        {
            if (optionsToggle[i] == selectedToggle)
            {
                var filterData = new UISearchFilter.FilterData();
                filterData.filterTypeValue = this.filterData.value;
                filterData.filterTypeLabel = this.filterData.label;
                filterData.selectedFilterLabel = this.filterData.values[i].label;
                filterData.selectedFilterValue = this.filterData.values[i].value;

                if (selectedToggle.isOn)
                {
                    UIManager.Instance.uiProductCatalogManager.SearchResultsController.AddFilter(filterData);

                }
                else
                {
                    UIManager.Instance.uiProductCatalogManager.SearchResultsController.RemoveFilter(filterData);
                }
            }
        }
    }

    /// <summary>
    /// Sets the toggle of the option matching the given filter without notifying listeners.
    /// </summary>
    /// <param name="selectedFilter">The filter to be searched in the following filter.</param>
    /// <param name="isOn">The state the matching toggle is set to.</param>
    /// <returns>True if a matching option was found.</returns>
    public bool SetFilter(AttributeFilterResult selectedFilter, bool isOn)
    {
        for (int i = 0; i < filterData.values.Length; i++)
        {
            if (filterData.values[i].value == selectedFilter.value)
            {
                //Selects the current new filter page/toggles
                optionsToggle[i].SetIsOnWithoutNotify(isOn);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Setting isOn here, unlike SetIsOnWithoutNotify, fires the toggle's listeners when its state
    /// changes.
    /// </summary>
    public void RemoveFilter(string filterValue)
    {
        for (int i = 0; i < optionsToggle.Count; i++)
        {
            if (filterData.values[i].value == filterValue)
            {
                optionsToggle[i].isOn = false;
            }
        }
    }

    /// <summary>
    /// With triggerNewSearch, each active toggle is switched off and its filter is removed from the
    /// search controller; without it, the toggles are only cleared silently.
    /// </summary>
    public void DeselectAllFilters(bool triggerNewSearch = false)
    {
        for (int i = 0; i < optionsToggle.Count; i++)
        {
            if (optionsToggle[i].isOn)
            {
                if (triggerNewSearch)
                {
                    optionsToggle[i].isOn = false;
                    var filterData = new UISearchFilter.FilterData();
                    filterData.filterTypeValue = this.filterData.value;
                    filterData.filterTypeLabel = this.filterData.label;
                    filterData.selectedFilterLabel = this.filterData.values[i].label;
                    filterData.selectedFilterValue = this.filterData.values[i].value;
                    UIManager.Instance.uiProductCatalogManager.SearchResultsController.RemoveFilter(filterData);
                }
                else
                {
                    optionsToggle[i].SetIsOnWithoutNotify(false);
                }
            }
        }
    }

    /// <summary>
    /// Builds the result from filterData with its values narrowed to the options whose toggles are
    /// on, kept in option order.
    /// </summary>
    public CategoryFilterResult GetActiveFilters()
    {
        var output = filterData;
        List<AttributeFilterResult> activeFilters = new List<AttributeFilterResult>();
        for (int i = 0; i < optionsToggle.Count; i++)
        {
            if (optionsToggle[i].isOn)
            {
                activeFilters.Add(output.values[i]);
            }
        }
        output.values = activeFilters.ToArray();
        return output;
    }

    /// <summary>
    /// Starts at index 1 so the scene's first toggle is kept for reuse and only the clones are
    /// destroyed.
    /// </summary>
    private void ClearAllFilterOptions()
    {
        for (int i = 1; i < optionsToggle.Count; i++)
        {
            Destroy(optionsToggle[i].gameObject);
        }
        optionsToggle.Clear();
        optionsText.Clear();
    }
}
