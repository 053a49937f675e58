using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;

/// <summary>
/// Owns the catalogue filter groups: one brand group, one "has visuals" group created on demand,
/// and one cloned attribute group per category filter result.
/// </summary>
public class UIFilterOptionManager : MonoBehaviour
{
	private const bool showDebugLogs = false;

	public UIFilterOption brandFilter;

	private UIFilterOption dorratecDataFilter;

	public UIFilterOption attributeFilter;

	public VerticalLayoutGroup vlg;

	private List<UIFilterOption> filterGroups = new List<UIFilterOption>();

	/// <summary>
	/// Attribute groups from the previous call are destroyed, but the brand and "has visuals"
	/// groups are kept and reused; with null filterResults only those survive.
	/// </summary>
	public void Init(bool productSearch, TaltaTia.Remote.Types.CategoryFilterResult[] filterResults = null, bool skipSearch = false)
	{
		// Clear previous filter groups
		if (filterGroups != null)
		{
			for (int i = 0; i < filterGroups.Count; i++)
			{
				if (filterGroups[i] != brandFilter && filterGroups[i] != dorratecDataFilter)
				{
					Destroy(filterGroups[i].gameObject);
				}
			}
			filterGroups.Clear();
		}

		// Runs after the list is cleared, so a reused "has visuals" group is not re-added to
		// filterGroups here; it is only added when first created.
		EnsureDorratecDataFilterIsOn();

		if (skipSearch)
		{
			// Start out with 'Show Dorratec Data' active
			dorratecDataFilter.firstFilter.SetIsOnWithoutNotify(true);
		}

		// Generate filters for category attributes
		if (filterResults != null)
		{
			for (int i = 0; i < filterResults.Length; i++)
			{
				// Spawn instance
				GameObject go = Instantiate(attributeFilter.gameObject, attributeFilter.transform.parent);
				UIFilterOption filterOption = go.GetComponent<UIFilterOption>();
				go.SetActive(true);

				filterOption.Init(filterResults[i]);
				filterGroups.Add(filterOption);
			}
		}

		RefreshLayout();
	}

	/// <summary>
	/// Creates the "has visuals" group once and keeps it as the first sibling so it stays at the
	/// top of the list.
	/// </summary>
	private void EnsureDorratecDataFilterIsOn()
	{
		// Generate filter for VSBDATA filter
		if (dorratecDataFilter != null)
		{
			dorratecDataFilter.gameObject.SetActive(true);
			dorratecDataFilter.gameObject.transform.SetAsFirstSibling();
			RefreshLayout();
			return;
		}

		GameObject dorratecDataFilterGO = Instantiate(attributeFilter.gameObject, attributeFilter.transform.parent);
		dorratecDataFilter = dorratecDataFilterGO.GetComponent<UIFilterOption>();
		dorratecDataFilterGO.SetActive(true);

		TaltaTia.Remote.Types.CategoryFilterResult dorratecFilter = new TaltaTia.Remote.Types.CategoryFilterResult();
		// The value "dorratecData" is the key that ValidateFilters and RemoveFilter match against.
		dorratecFilter.label = "Has Visuals";
		dorratecFilter.value = "dorratecData";
		dorratecFilter.values = new AttributeFilterResult[]
		{
			new AttributeFilterResult() { value = "Show Dorratec Data", label = "Show only options with visuals" }
		};
		dorratecDataFilter.Init(dorratecFilter);
		filterGroups.Add(dorratecDataFilter);
		dorratecDataFilter.gameObject.transform.SetAsFirstSibling();

		RefreshLayout();
	}

	/// <summary>
	/// Rebuilds brand options from the last series search, or from the last product search when
	/// there is none, keeping earlier selections that still exist.
	/// </summary>
	public void InitBrandFilters()
	{
		// Get Selected Brands
		CategoryFilterResult selectedBrands = brandFilter.GetActiveFilters();

		// The selection is read before this reset because Init with an empty result clears the
		// current options.
		brandFilter.Init(new TaltaTia.Remote.Types.CategoryFilterResult());

		List<AttributeFilterResult> brandsFilter = new List<AttributeFilterResult>();

		SeriesResult[] lastSeriesSearch = UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastSeriesSearchResult;

		if (lastSeriesSearch != null)
		{
			// Generate Brand Filters from brand results
			for (int i = 0; i < lastSeriesSearch.Length; i++)
			{
				// Duplicate brands are skipped, so each brand appears once, in the order it is
				// first seen.
				if (brandsFilter.FindAll(x => x.value == lastSeriesSearch[i].brand).Count == 0)
				{
					AttributeFilterResult af = new AttributeFilterResult();
					af.value = lastSeriesSearch[i].brand;
					af.label = lastSeriesSearch[i].brand;

					brandsFilter.Add(af);
				}
			}
		}
		else
		{
			// Generate Brand Filters from the last search for products.
			foreach (ProductResult[] products in UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastProductSearchResult.Values)
			{
				for (int i = 0; i < products.Length; i++)
				{
					if (brandsFilter.FindAll(x => x.value == products[i].brand).Count == 0)
					{
						AttributeFilterResult af = new AttributeFilterResult();
						af.value = products[i].brand;
						af.label = products[i].brand;

						brandsFilter.Add(af);
					}
				}
			}
		}

		// Create CategoryFilterResult
		CategoryFilterResult brandsCatFilter = new CategoryFilterResult();
		brandsCatFilter.label = "Manufacturer";
		brandsCatFilter.value = "brand";
		brandsCatFilter.values = brandsFilter.ToArray();

		// Populate brand filters
		brandFilter.Init(brandsCatFilter);

		if (!filterGroups.Contains(brandFilter))
		{
			filterGroups.Add(brandFilter);
		}

		// Attempt to re-activate any brand filters still available
		for (int i = 0; i < selectedBrands.values.Length; i++)
		{
			brandFilter.SetFilter(selectedBrands.values[i], true);
		}

		// Sort Shown Options In Catalog
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.SortByBrand(lastSeriesSearch);

		RefreshLayout();
	}

	/// <summary>
	/// Clears every selection, then reapplies the given filters by their type value: "brand",
	/// "dorratecData", or an attribute group's value.
	/// </summary>
	public void ValidateFilters(List<UISearchFilter.FilterData> filters)
	{
		for (int i = 0; i < filterGroups.Count; i++)
		{
			filterGroups[i].DeselectAllFilters();
		}

		brandFilter.DeselectAllFilters();

		if (dorratecDataFilter != null)
		{
			dorratecDataFilter.DeselectAllFilters();
		}

		for (int i = 0; i < filters.Count; i++)
		{
			AttributeFilterResult filter = new AttributeFilterResult() { label = filters[i].selectedFilterLabel, value = filters[i].selectedFilterValue };

			if (filters[i].filterTypeValue == "brand")
			{
				if (!brandFilter.SetFilter(filter, true))
				{
					brandFilter.SetFilter(filter, true);
				}
			}
			else if (filters[i].filterTypeValue == "dorratecData")
			{
				EnsureDorratecDataFilterIsOn();

				dorratecDataFilter.firstFilter.SetIsOnWithoutNotify(true);
			}
			else
			{
				// Find returns null when no group has this type value, and that filter is
				// skipped here.
				UIFilterOption group = filterGroups.Find(x => x.filterData.value == filters[i].filterTypeValue);
				if (group != null)
				{
					group.SetFilter(filter, true);
				}
			}
		}
	}

	public void ResetFilters()
	{
		// Deselect All Filters
		for (int i = 0; i < filterGroups.Count; i++)
		{
			filterGroups[i].DeselectAllFilters();
		}

		brandFilter.DeselectAllFilters();

		if (dorratecDataFilter != null)
		{
			dorratecDataFilter.DeselectAllFilters();
		}
	}

	public void RemoveFilter(UISearchFilter.FilterData filterData)
	{
		// "dorratecData" is handled separately because the group may not be in filterGroups after Init
		// clears the list.
		if (filterData.filterTypeValue == "dorratecData")
		{
			dorratecDataFilter.RemoveFilter(filterData.selectedFilterValue);
			return;
		}

		for (int i = 0; i < filterGroups.Count; i++)
		{
			if (filterGroups[i].filterData.value == filterData.filterTypeValue)
			{
				filterGroups[i].RemoveFilter(filterData.selectedFilterValue);
			}
		}
	}

	public void ResetFiltersToDefault()
	{
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.SetDefaultFilters();
	}

	/// <summary>
	/// The layout group is turned off for one second and then back on, so the child layout is
	/// rebuilt once after the batch of spawns and destroys. Calls that overlap each re-enable it
	/// after their own delay.
	/// </summary>
	private async void RefreshLayout()
	{
		vlg.enabled = false;
		await new WaitForSeconds(1f);
		vlg.enabled = true;
	}
}
