/*
 * Tests of the catalogue panel: each test opens a spec with a unique name, presses controller
 * methods by name through TestHost.Press, and uses "wait" to let the resulting loads and searches
 * finish. Product-type controllers are found with Resources.FindObjectsOfTypeAll, which includes
 * inactive objects, so the types of a tab that is not open can still be checked. The private
 * filter list of the search results is read by reflection. SearchLavatories is the shared setup
 * for the filter and option tests: it opens the second tab and searches its "Lavatories" type.
 */
using System.Collections.Generic;
using System.Linq;
using DORRATEC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The room's catalogue: the category tabs a spec opens with and their product types, the
/// category lookups the searches use, the filter groups a search builds, and a series' options.
/// </summary>
public class CatalogueTests
{
    /// <summary>
    /// These helpers are expression-bodied properties, so the component is looked up again on every
    /// access.
    /// </summary>
    static UICategoryBrowseManager Browse => TestHost.Find<UICategoryBrowseManager>();
    static UIFilterOptionManager Filters => TestHost.Find<UIFilterOptionManager>();

    /// <summary>
    /// FindObjectsOfTypeAll can also return objects without a label, so the null check skips them.
    /// Single then requires the label text to be unique.
    /// </summary>
    static UICategoryProductTypeController Type(string name) =>
        Resources.FindObjectsOfTypeAll<UICategoryProductTypeController>().Single(t => t.TMProlabel != null && t.TMProlabel.text == name);

    /// <summary>
    /// Tab order follows child order: index 0 is "Toilet Accessories" and index 1 is "Plumbing
    /// Fixtures", as the first test asserts.
    /// </summary>
    static UICategoryController[] Tabs => Browse.CategoryContainer.GetComponentsInChildren<UICategoryController>();

    /// <summary>
    /// Reflection on the non-public field "activeFilters"; renaming that field breaks this helper
    /// at run time, not at compile time.
    /// </summary>
    static List<UISearchFilter.FilterData> ActiveFilters =>
        (List<UISearchFilter.FilterData>)typeof(UISearchResultsController).GetField("activeFilters", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(TestHost.Find<UISearchResultsController>());

    // The room of a new spec, the catalogue searched for lavatories from its category tab.
    static void SearchLavatories()
    {
        App.OpenSpec(TestHost.Unique("Catalogue"));
        // The second tab is opened first so that its product types become active and get their
        // images before the search.
        TestHost.Press(Tabs[1], "OnTabClicked");
        TestHost.Run("wait");
        TestHost.Press(Type("Lavatories"), "SearchProductType");
        TestHost.Run("wait");
    }

    [Fact]
    public void CategoryTabsOpenByDivisionAndAProductTypeSearchesItsSeries()
    {
        App.OpenSpec(TestHost.Unique("Categories"));
        Assert.Equal(new[] { "Toilet Accessories", "Plumbing Fixtures" }, Tabs.Select(t => t.categoryLabel.text));
        Assert.Equal("Division 10", Tabs[0].divisionNumberLabel.text);
        Assert.True(Type("Hand Dryers").gameObject.activeInHierarchy);
        Assert.NotNull(Type("Hand Dryers").image.sprite);
        // The types of a tab that has never been opened are inactive and have no sprite loaded
        // yet; both change once the tab opens.
        Assert.False(Type("Lavatories").gameObject.activeInHierarchy);
        Assert.Null(Type("Lavatories").image.sprite);

        TestHost.Press(Tabs[1], "OnTabClicked");
        TestHost.Run("wait");
        Assert.True(Type("Lavatories").gameObject.activeInHierarchy);
        Assert.False(Type("Hand Dryers").gameObject.activeInHierarchy);
        Assert.NotNull(Type("Lavatories").image.sprite);
        // Opening another tab sets the first tab's divider to white with zero alpha.
        Assert.Equal(new Color(1, 1, 1, 0), Tabs[0].VerticalDivider.color);

        TestHost.Press(Type("Lavatories"), "SearchProductType");
        TestHost.Run("wait");
        var search = TestHost.Find<UIProductSearch>();
        // The search's primary filter holds the category id as a string, the same 2201 that
        // GetCategoryID returns for lavatories.
        Assert.Equal("2201", search.primarySearchFilter.filterData.selectedFilterValue);
        Assert.Equal(new[] { "Aria Lavatory" }, TestHost.Find<UISearchResultsController>().LastSeriesSearchResult.Select(s => s.name));
        // Each analytics event is matched on its JSON text, so the event name and the type name
        // only have to appear somewhere in it.
        Assert.Contains(TestHost.Server.AnalyticsEvents, e => e.ToJsonString().Contains("Category Clicked") && e.ToJsonString().Contains("Lavatories"));
    }

    [Fact]
    public void CategoryLookupsFindTypesByNameAndId()
    {
        App.OpenSpec(TestHost.Unique("Lookups"));
        // The upper-case name still finds the id, so the lookup by name ignores case. An unknown
        // name gives an empty result rather than null.
        Assert.Equal(new long[] { 2201 }, Browse.GetCategoryID("LAVATORIES"));
        Assert.Empty(Browse.GetCategoryID("Bathtubs"));
        Assert.Equal("Soap Dispensers", Browse.GetCategoryName(1002));
        // The lookups by id give null for an id that is not in the catalogue.
        Assert.Null(Browse.GetCategoryName(9));
        Assert.Equal("Faucets", Browse.GetCategoryProductType(2202).productTypes.Single().name);
        Assert.Null(Browse.GetCategoryProductType(9));
    }

    [Fact]
    public void FilterGroupsOfTheSearchAddAndDropTheirFilters()
    {
        SearchLavatories();
        var groups = Filters.attributeFilter.transform.parent.GetComponentsInChildren<UIFilterOption>();
        // LINQ's OrderBy is stable, so this ordering pins "Has Visuals" and "Manufacturer" to the
        // front and leaves the remaining groups in their own order.
        Assert.Equal(new[] { "Has Visuals", "Manufacturer", "Mounting", "Material", "Brand" }, groups.Select(g => g.FilterTypeDisplay.text).OrderBy(t => t == "Has Visuals" ? 0 : t == "Manufacturer" ? 1 : 2));
        var mounting = groups.Single(g => g.FilterTypeDisplay.text == "Mounting");
        var toggles = mounting.GetComponentsInChildren<Toggle>();
        // The toggle labels are display text; the filter values differ, for example "Undercounter"
        // is stored as "counter".
        Assert.Equal(new[] { "Wall-hung", "Undercounter" }, toggles.Select(t => t.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
        Assert.Equal("Northshore", Filters.brandFilter.firstFilterLabel.text);

        // A toggle's press adds its filter, and takes it off again.
        TestHost.Press(toggles[1]);
        TestHost.Run("wait");
        Assert.Contains(ActiveFilters, f => f.filterTypeValue == "mounting" && f.selectedFilterValue == "counter");
        TestHost.Press(toggles[1]);
        TestHost.Run("wait");
        Assert.DoesNotContain(ActiveFilters, f => f.filterTypeValue == "mounting");

        // The search's filters set the toggles without a new search; resetting clears them.
        Filters.ValidateFilters(new List<UISearchFilter.FilterData>
        {
            new UISearchFilter.FilterData { filterTypeValue = "brand", selectedFilterValue = "Northshore" },
            new UISearchFilter.FilterData { filterTypeValue = "mounting", selectedFilterValue = "wall" },
        });
        Assert.True(Filters.brandFilter.firstFilter.isOn);
        Assert.Equal(new[] { true, false }, toggles.Select(t => t.isOn));
        // ResetFilters turns off both the brand toggle and the attribute toggles.
        Filters.ResetFilters();
        Assert.False(Filters.brandFilter.firstFilter.isOn);
        Assert.False(toggles[0].isOn);
    }

    [Fact]
    public void SeriesOptionsListEachValueAndAPickNarrowsTheProducts()
    {
        SearchLavatories();
        // Clicking the only result card opens that series' options.
        TestHost.Press(TestHost.Find<UISearchResultCard>(), "OnCardClicked");
        TestHost.Run("wait");
        var mounting = TestHost.Find<UISearchResultOptionsManager>().Options.Single(o => o.attributeName.text == "Mounting");
        Assert.Equal(new[] { "Wall-hung", "Undercounter" }, mounting.Answers.Select(a => a.attributeLabel.text));
        Assert.All(mounting.Answers, a => Assert.False(a.isOn));

        // Options are picked with their buttons, together, and a pick leaves the one product that has it.
        TestHost.Press(mounting.Answers[1].toggle);
        TestHost.Run("wait");
        Assert.Equal(new[] { false, true }, mounting.Answers.Select(a => a.isOn));
        // The Get path indexes into a list with ".0".
        Assert.Equal("Aria Undercounter Lavatory", TestHost.Get("UIRightProductResultDisplay.viableProductsInSeries.0.name"));
        // Picking the second answer does not clear the first, so several answers can be on at
        // once.
        TestHost.Press(mounting.Answers[0].toggle);
        Assert.Equal(new[] { true, true }, mounting.Answers.Select(a => a.isOn));
    }

    [Fact]
    public void ResetSearchesAgainWithTheDefaultFilterAlone()
    {
        // A mounting filter picked, then the filters' reset button.
        SearchLavatories();
        var results = TestHost.Find<UISearchResultsController>();
        var mounting = Filters.attributeFilter.transform.parent.GetComponentsInChildren<UIFilterOption>().Single(g => g.FilterTypeDisplay.text == "Mounting");
        TestHost.Press(mounting.GetComponentsInChildren<Toggle>()[1]);
        TestHost.Run("wait");
        // The reference is kept so the check after reset can tell a new result list from the old
        // one.
        var searched = results.LastSeriesSearchResult;

        // Its filter chip goes with it.
        TestHost.Run("press ResetFiltersToDefault", "wait");
        // After the reset only the default filter remains.
        Assert.Equal("dorratecData", Assert.Single(ActiveFilters).filterTypeValue);
        // NotSame shows that a new search ran rather than the old list being kept.
        Assert.NotSame(searched, results.LastSeriesSearchResult);
        Assert.Equal(new[] { "Aria Lavatory" }, results.LastSeriesSearchResult.Select(s => s.name));
        // FindObjectsOfType returns only active objects, so a filter chip that was destroyed or
        // hidden no longer counts.
        Assert.DoesNotContain(Object.FindObjectsOfType<UISearchFilter>(), f => f.filterData.filterTypeValue == "mounting");
    }
}
