/*
 * Drives the room's catalogue search and the drawing editor through TestHost, then checks the
 * result cards, filter chips, series options and the drawing's products. The private helpers read
 * the live UI on each call: Cards and Images read the shown cards in container order, Card finds
 * one by name prefix, Option and Pick find and press an attribute's answer, and Chips reads the
 * breadcrumb labels. ShowSeries opens a new spec, made through Pz and put in a project when asked,
 * searches a product number and opens one series from the cards. NewDrawingWith builds on
 * ShowSeries: it picks one option, creates a drawing and asserts that the DrawingEditor state is
 * reached. Most steps end with "wait" so results have arrived before the asserts.
 */
using System.Collections.Generic;
using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The room's catalogue: searches by product number, series name and category with the result
/// cards and their pages, the filters and their chips, a series' panel and options, adding the
/// product to a new drawing and the drawing editor's strip of products and missing categories.
/// </summary>
public class UiPZCatalogueTests
{
    /// <summary>
    /// Looked up again on every use, so it always gives the controller now in the scene.
    /// </summary>
    static UISearchResultsController Results => TestHost.Find<UISearchResultsController>();

    // The shown cards' names, in the pool's order.
    static IEnumerable<string> Cards() =>
        TestHost.Find<UIProductCatalogManager>().SearchResultsCardContainer.GetComponentsInChildren<UISearchResultCard>().Select(c => c.txtName.text);

    // The shown cards' images.
    static Texture2D[] Images() =>
        TestHost.Find<UIProductCatalogManager>().SearchResultsCardContainer.GetComponentsInChildren<UISearchResultCard>().Select(c => c.ProductImage.sprite.texture).ToArray();

    /// <summary>
    /// Matched by prefix because the card names carry more text after the name given; Single throws
    /// unless exactly one shown card starts with it.
    /// </summary>
    static UISearchResultCard Card(string name) =>
        TestHost.Find<UIProductCatalogManager>().SearchResultsCardContainer.GetComponentsInChildren<UISearchResultCard>().Single(c => c.txtName.text.StartsWith(name));

    /// <summary>
    /// Single throws unless exactly one option carries this attribute label.
    /// </summary>
    static UIOptionController Option(string attribute) => TestHost.Find<UISearchResultOptionsManager>().Options.Single(o => o.attributeName.text == attribute);

    // The answer's button.
    static void Pick(string attribute, string value)
    {
        // The answer's toggle is pressed, then "wait" lets the search the choice triggers finish.
        TestHost.Press(Option(attribute).Answers.Single(a => a.attributeLabel.text == value).toggle);
        TestHost.Run("wait");
    }

    // The breadcrumb chips under the search bar.
    static IEnumerable<string> Chips() =>
        TestHost.Find<UIProductSearch>().searchFiltersLayoutGroup.GetComponentsInChildren<UISearchFilter>().Select(f => f.filter.text);

    // The room of a new spec (of a project if asked), the series of the product number searched shown, one clicked.
    static void ShowSeries(string productNumber, string series, bool inProject = false)
    {
        // For a project, the spec made by Pz is attached to a new project and then opened by id;
        // the building code toggle is offered only for such a spec.
        if (inProject)
        {
            long id = Pz.NewSpec("Project " + productNumber);
            Pz.NewProject(TestHost.Unique("Accessible"), false, id);
            TestHost.Open(id.ToString());
        }
        else Pz.OpenNewSpec("Catalogue " + productNumber);
        // Setting the search bar's text runs the search; the series' card is then clicked to open
        // its panel.
        TestHost.Run("set UIProductSearch.inpfSearchBarContents " + productNumber, "wait");
        TestHost.Press(Card(series), "OnCardClicked");
        TestHost.Run("wait");
    }

    // The product of the option picked added to a new drawing from the room: the drawing editor.
    static void NewDrawingWith(string productNumber, string series, string attribute, string value, bool inProject = false)
    {
        ShowSeries(productNumber, series, inProject);
        Pick(attribute, value);
        // CreateNewDrawing starts a drawing with the picked product, and the assert fails with a
        // message if the editor state never comes.
        TestHost.Run("press CreateNewDrawing", "wait");
        Assert.True(TestHost.WaitFor("DrawingEditor"), "no DrawingEditor state");
        TestHost.Run("wait");
    }

    [Fact]
    public void ProductNumberSearchShowsItsSeriesOnPagedCards()
    {
        Pz.OpenNewSpec("Catalogue search");
        var loading = TestHost.Find<UIProductSearchLoadingController>();
        // The loading panel is hidden before a search, shown as soon as the text is set, and
        // hidden again once "wait" lets the search finish.
        Assert.False(loading.gameObject.activeSelf);

        TestHost.Run("set UIProductSearch.inpfSearchBarContents -");
        Assert.True(loading.gameObject.activeSelf);
        Assert.Equal("Searching for products that contain - We thank you for your patience", loading.GetComponentInChildren<TMPro.TMP_Text>().text);
        TestHost.Run("wait");

        Assert.False(loading.gameObject.activeSelf);
        // The primary chip names the search type and its term; the count starts with 6, the total
        // over both pages.
        Assert.Equal("Product Number \uF054 -", TestHost.Get("UIProductSearch.primarySearchFilter.filter"));
        Assert.StartsWith("6", TestHost.Get("UIProductSearch.tmpSearchCount"));
        // The first page holds four of the six cards, in the pool's order.
        Assert.Equal(new[] { "Aria Wall-Hung Lavatory, Northshore", "Flow Deck Faucet Chrome, Northshore", "Grid Drain Chrome, Northshore", "Breeze Hand Dryer Stainless, Aerolite" }, Cards());
        // Every card's image texture is square at the network service's icon size.
        Assert.All(TestHost.Find<UIProductCatalogManager>().SearchResultsCardContainer.GetComponentsInChildren<UISearchResultCard>(),
            c => Assert.Equal((DORRATEC.NetworkService.RequestQueries.IMAGE_ICON_SIZE, DORRATEC.NetworkService.RequestQueries.IMAGE_ICON_SIZE), (c.ProductImage.sprite.texture.width, c.ProductImage.sprite.texture.height)));
        // The first page's textures are kept so that the end of the test can check they were not
        // replaced.
        var images = Images();
        // On the first page only Next is enabled.
        Assert.Equal((false, true), (Results.BtnPreviousPage.interactable, Results.BtnNextPage.interactable));

        // The second page holds the other two of six; on the last page Next and Final are disabled
        // and Previous is enabled.
        TestHost.Press(Results, "NextPage");
        Assert.Equal(new[] { "Pump Soap Dispenser Counter, Aerolite", "Steady Grab Bar 36 in, Aerolite" }, Cards());
        Assert.Equal((true, false, false), (Results.BtnPreviousPage.interactable, Results.BtnNextPage.interactable, Results.BtnFinalPage.interactable));
        // First then Final lands again on the two-card last page, and Previous goes back to the
        // four-card first page.
        TestHost.Press(Results, "FirstPage");
        TestHost.Press(Results, "FinalPage");
        Assert.Equal(2, Cards().Count());
        TestHost.Press(Results, "PreviousPage");
        Assert.Equal(4, Cards().Count());
        // The other page's images, arriving after the cards were filled again, don't replace theirs.
        TestHost.Run("wait");
        // Equal compares the texture references in order, so the cards must hold the very textures
        // they had before the paging.
        Assert.Equal(images, Images());
    }

    [Fact]
    public void SearchTypeListSwitchesToSeriesAndCategorySearches()
    {
        Pz.OpenNewSpec("Catalogue types");
        var type = TestHost.Find<UISearchTypeDropdown>();
        // The list opens from its button and a click outside it closes it.
        TestHost.Run("press ToggleDropdown");
        // A mouse click at (10, 10), outside the list, closes it.
        Assert.True(type.dropdownPanel.activeSelf);
        TestHost.Run("mouse 10 10 0");
        Assert.False(type.dropdownPanel.activeSelf);
        // Choosing Series Name closes the list, sets the label and the placeholder's localisation
        // terms, and moves the check mark to the second of the three items.
        TestHost.Run("press ToggleDropdown", "press \"Series Name\"");
        Assert.False(type.dropdownPanel.activeSelf);
        Assert.Equal(("Series Name", "Search by product series or brand"), (type.dropdownLabel.Term, TestHost.Get("UIProductSearch.searchBarPlaceholderLocalize.Term")));
        Assert.Equal(new[] { false, true, false }, type.itemCheckmarks.Select(c => c.activeSelf));

        // A series search finds a single series card, and its chip names the search type and the
        // term.
        TestHost.Run("set UIProductSearch.inpfSearchBarContents Flow", "wait");
        Assert.Equal(new[] { "Flow Faucet by Northshore" }, Cards());
        Assert.Equal("Series Name \uF054 Flow", TestHost.Get("UIProductSearch.primarySearchFilter.filter"));

        // With the search closed by its button (the list, hidden while results show, is back), a
        // category's name finds its series (what the room's drawing would still need of it); an
        // unknown name says so without asking the server.
        TestHost.Run("press DisplayCategoryBrowser", "press ToggleDropdown", "press \"Product Category\"");
        // Changing the search type empties the search bar.
        Assert.Equal("", TestHost.Get("UIProductSearch.inpfSearchBarContents"));
        TestHost.Run("set UIProductSearch.inpfSearchBarContents faucets", "wait");
        Assert.Equal(new[] { "Flow Faucet by Northshore" }, Cards());
        Assert.Equal("Product Category \uF054 faucets", TestHost.Get("UIProductSearch.primarySearchFilter.filter"));
        // The chip keeps the id of the category the name matched, as a string.
        Assert.Equal("2202", TestHost.Get("UIProductSearch.primarySearchFilter.filterData.selectedFilterValue"));
        // A name matching no category puts the typed term into the message shown where results
        // would be.
        TestHost.Run("set UIProductSearch.inpfSearchBarContents Bathtubs", "wait");
        Assert.Equal("We can't seem to find any categories that match your search for Bathtubs", TestHost.Find<UIProductCatalogManager>().SearchExceptionReporterDetails.GetComponent<TMPro.TMP_Text>().text);

    }

    [Fact]
    public void ManufacturerFilterNarrowsTheCardsAndItsChipTakesItOff()
    {
        Pz.OpenNewSpec("Catalogue filters");
        TestHost.Run("set UIProductSearch.inpfSearchBarContents -", "wait");
        var brands = TestHost.Find<UIFilterOptionManager>().brandFilter;
        // The manufacturer's toggle is found by its label text; Single requires exactly one match.
        var aerolite = brands.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.GetComponentInChildren<TMPro.TMP_Text>().text == "Aerolite");

        // Ticking the toggle leaves three cards, all from one page, and adds a chip naming the
        // manufacturer.
        TestHost.Press(aerolite);
        TestHost.Run("wait");
        Assert.Equal(new[] { "Breeze Hand Dryer Stainless, Aerolite", "Pump Soap Dispenser Counter, Aerolite", "Steady Grab Bar 36 in, Aerolite" }, Cards());
        Assert.Contains("Manufacturer \uF054 Aerolite", Chips());

        // RemoveFilter on the chip brings back four cards on the first page, unticks every brand
        // toggle and removes the chip, so chip and toggle stay in step.
        TestHost.Press(TestHost.Find<UIProductSearch>().searchFiltersLayoutGroup.GetComponentsInChildren<UISearchFilter>().Single(f => f.filter.text == "Manufacturer \uF054 Aerolite"), "RemoveFilter");
        TestHost.Run("wait");
        Assert.Equal(4, Cards().Count());
        Assert.DoesNotContain(brands.GetComponentsInChildren<UnityEngine.UI.Toggle>(), t => t.isOn);
        Assert.DoesNotContain("Manufacturer \uF054 Aerolite", Chips());
    }

    [Fact]
    public void CardShowsItsSeriesCategoryAvailabilityAndOptionsTab()
    {
        // The opened series shows its category, both country flags and no discontinued tag; its
        // options have loaded and the panel is fully opaque.
        ShowSeries("FL-200", "Flow Deck Faucet Chrome");
        var panel = TestHost.Find<UIRightProductResultDisplay>();
        Assert.Equal("Faucets", panel.CategoryName.text);
        Assert.True(panel.canadaFlagPanel.activeSelf);
        Assert.True(panel.unitedStatesFlagPanel.activeSelf);
        Assert.False(panel.discontinuedTag.activeSelf);
        Assert.False(panel.productSeriesOptions.loadingPanel.activeSelf);
        Assert.Equal(1f, panel.canvasGroup.alpha);
        // The series has options to choose: their tab is in front, its bar on and its button spent.
        Assert.True(panel.optionsTab.tabInfo.activeBar.activeSelf);
        Assert.False(panel.featuresTab.tabInfo.activeBar.activeSelf);
        Assert.False(panel.optionsTab.tabInfo.btn.enabled);
        // Being the panel's last child, the options tab's panel is drawn in front of its siblings.
        Assert.Equal(panel.transform.childCount - 1, panel.optionsTab.tabInfo.tabPannel.GetSiblingIndex());
        Assert.Equal(new[] { "Mounting", "Finish" }, TestHost.Find<UISearchResultOptionsManager>().Options.Select(o => o.attributeName.text));
        // Only the first option is placed in the first column, so the two options are split across
        // columns.
        Assert.Equal(new[] { "Mounting" }, panel.productSeriesOptions.containerColumn1.GetComponentsInChildren<UIOptionController>().Select(o => o.attributeName.text));
    }

    [Fact]
    public void OptionsGreyWhatNoProductOffersAndResetClearsTheChoice()
    {
        ShowSeries("FL-200", "Flow Deck Faucet Chrome");
        var options = TestHost.Find<UISearchResultOptionsManager>();

        // Choosing wall mounting disables the second finish answer, which no wall-mounted product
        // offers, enables Reset, and settles the detail on the one product number that matches.
        Pick("Mounting", "Wall-mounted");
        Assert.Equal(new[] { true, false }, Option("Finish").Answers.Select(a => a.toggle.interactable));
        Assert.True(options.ResetOptionsBtn.interactable);
        var detail = TestHost.Find<UIRightProductResultDisplay>().productDetailManager;
        Assert.Equal("FL-200-WC", detail.productNumber.text);
        Assert.Equal("Flow Wall Faucet Chrome, Northshore", detail.productTitle.text);

        // Reset re-enables every answer and unticks the chosen mounting.
        TestHost.Run("press ResetSelection", "wait");
        Assert.All(options.Options.SelectMany(o => o.Answers), a => Assert.True(a.toggle.interactable));
        Assert.False(Option("Mounting").Answers.Any(a => a.isOn));
    }

    [Fact]
    public void ProductAddedToANewDrawingOpensTheEditorWithWhatTheDrawingStillNeeds()
    {
        NewDrawingWith("AR-100", "Aria Wall-Hung Lavatory", "Mounting", "Wall-hung");

        var drawing = DrawingEditorManager.Instance.CurrentDrawing;
        // The drawing holds the product variant picked and takes it as its main product, and the
        // strip shows a single entry labelled with its number.
        Assert.Equal(new[] { "AR-100-W" }, drawing.drawing.products.Select(p => p.productNumber));
        Assert.NotNull(drawing.mainProduct);
        Assert.Equal(new[] { "AR-100-W" }, Object.FindObjectsOfType<UIProductEditorController>().Select(c => c.tmpLabel.text));
        // The add icons name the two categories the drawing still lacks, in this order, and the
        // entry's no-asset warning is hidden.
        Assert.Equal(new[] { "Add\nFaucets", "Add\nDrains" }, Object.FindObjectsOfType<UIProductEditorAddController>().Select(c => c.AddText.text));
        Assert.False(Object.FindObjectOfType<UIProductEditorController>().noAssetWarning.activeSelf);
        // The first missing category is searched at once, with the filters the lavatory asks of it.
        Assert.Equal(new[] { "Flow Faucet by Northshore" }, Cards());
        // The primary chip's type value is Drawing, the same value that a search started from an
        // add icon uses.
        Assert.Equal("Drawing", TestHost.Find<UIProductSearch>().primarySearchFilter.filterData.filterTypeValue);
        // A spec outside a project has no building code rules to offer.
        Assert.False(TestHost.Find<UIADAToggleController>().toggle.interactable);
    }

    [Fact]
    public void AddIconSearchesItsMissingCategoryForTheDrawing()
    {
        NewDrawingWith("AR-100", "Aria Wall-Hung Lavatory", "Mounting", "Wall-hung");

        // Pressing the drains icon runs a Drawing search for that category alone and shows one
        // series card.
        TestHost.Press(Object.FindObjectsOfType<UIProductEditorAddController>().Single(c => c.AddText.text == "Add\nDrains"), "OnClicked");
        TestHost.Run("wait");

        var search = TestHost.Find<UIProductSearch>();
        Assert.Equal(UIProductSearch.SearchType.Drawing, search.LastSearchType);
        // The search records the id and the name of the category it ran for.
        Assert.Equal((2203L, "Drains"), (search.LastSearchedCategoryId, search.LastSearchedCategory));
        // The chip reads the type label and "Drawing" followed by a trailing space.
        Assert.Equal("Matching Products \uF054 Drawing ", search.primarySearchFilter.filter.text);
        Assert.Equal(new[] { "Grid Drain by Northshore" }, Cards());
    }

    [Fact]
    public void StripProductReopensItsSeriesToReplaceItAndIsRemoved()
    {
        NewDrawingWith("AR-100", "Aria Wall-Hung Lavatory", "Mounting", "Wall-hung");
        var entry = Object.FindObjectOfType<UIProductEditorController>();

        // Clicking the entry opens its options; EditProduct then reopens its series with this
        // entry set as the product to replace.
        TestHost.Press(entry, "ClickedThisProduct");
        Assert.True(entry.productOptions.activeSelf);
        // The reopened series shows the entry's category and preselects the answer already chosen,
        // the first Mounting answer.
        TestHost.Press(entry, "EditProduct");
        TestHost.Run("wait");
        var panel = TestHost.Find<UIRightProductResultDisplay>();
        Assert.Same(entry, panel.productToReplace);
        Assert.Equal("Lavatories", panel.CategoryName.text);
        Assert.Equal(new[] { true, false }, Option("Mounting").Answers.Select(a => a.isOn));

        // Removing the entry clears the drawing's product list, its strip entry and the
        // ProductObject under the drawing.
        TestHost.Press(entry, "RemoveProduct");
        TestHost.Run("wait");
        Assert.Empty(DrawingEditorManager.Instance.CurrentDrawing.drawing.products);
        Assert.Empty(Object.FindObjectsOfType<UIProductEditorController>());
        Assert.Empty(DrawingEditorManager.Instance.CurrentDrawing.GetComponentsInChildren<ProductObject>());
    }

    [Fact]
    public void CategoryRefreshUnderTheAccessibilityStandardFindsOnlyWhatItAsks()
    {
        NewDrawingWith("AR-100", "Aria Wall-Hung Lavatory", "Mounting", "Wall-hung", inProject: true);

        // The drawing has its lavatory: browsing lavatories shows them all...
        TestHost.Run("call UIProductSearch.SearchCategory 2201 false", "wait");
        // The search command runs SearchCategory with a category id and false; it finds the
        // lavatory series even though the drawing already has a lavatory.
        Assert.Equal(new[] { "Aria Lavatory by Northshore" }, Cards());

        // ...but under the standard (the spec is a project's: its toggle is offered) nothing more of
        // the category is asked for.
        TestHost.Press(TestHost.Find<UIADAToggleController>().toggle);
        // Turning the standard on sets the drawing's flag and runs the search again, which returns
        // no series and shows the empty-result message for the category.
        TestHost.Run("wait");
        Assert.True(DrawingEditorManager.Instance.CurrentDrawing.drawing.useAccessibilityStandard);
        Assert.Null(Results.LastSeriesSearchResult);
        Assert.Equal("We can't seem to find any Categories that match your search for Lavatories",
            TestHost.Find<UIProductCatalogManager>().SearchExceptionReporterDetails.GetComponent<TMPro.TMP_Text>().text);

        // The standard's grab bar is.
        TestHost.Run("call UIProductSearch.SearchCategory 1003 false", "wait");
        // With the standard on, a search for another category id still finds its series.
        Assert.Equal(new[] { "Steady Grab Bar by Aerolite" }, Cards());
    }

    [Fact]
    public void NextProductPickedInTheEditorJoinsTheDrawingAndTheSearchMovesOn()
    {
        NewDrawingWith("AR-100", "Aria Wall-Hung Lavatory", "Mounting", "Wall-hung");
        // A wall-mounted faucet of the series found for the wall-hung lavatory.
        TestHost.Press(Card("Flow Faucet"), "OnCardClicked");
        // The faucet card is one of those the automatic search showed; picking both its answers
        // settles on a single variant.
        TestHost.Run("wait");
        Pick("Mounting", "Wall-mounted");
        Pick("Finish", "Polished chrome");
        TestHost.Run("press AddProductToDrawing", "wait");

        // The faucet joins after the lavatory, and the entries are sorted because
        // FindObjectsOfType returns objects in no set order.
        Assert.Equal(new[] { "AR-100-W", "FL-200-WC" }, DrawingEditorManager.Instance.CurrentDrawing.drawing.products.Select(p => p.productNumber));
        Assert.Equal(new[] { "AR-100-W", "FL-200-WC" }, Object.FindObjectsOfType<UIProductEditorController>().Select(c => c.tmpLabel.text).OrderBy(t => t));
        // The faucets icon goes, leaving drains, and the search moves on to drains by itself.
        Assert.Equal(new[] { "Add\nDrains" }, Object.FindObjectsOfType<UIProductEditorAddController>().Select(c => c.AddText.text));
        Assert.Equal(new[] { "Grid Drain by Northshore" }, Cards());
    }

    [Fact]
    public void FilterOnACategoryTheDrawingAlreadyHasRunsItsSearchAgain()
    {
        NewDrawingWith("AR-100", "Aria Wall-Hung Lavatory", "Mounting", "Wall-hung");
        TestHost.Run("call UIProductSearch.SearchCategory 2201 false", "wait");
        Assert.Equal(new[] { "Aria Lavatory by Northshore" }, Cards());

        // The drawing needs no more lavatories, so the filtered search finds none to add.
        TestHost.Find<UISearchResultsController>().AddFilter(new UISearchFilter.FilterData
            { filterTypeValue = "mounting", filterTypeLabel = "Mounting", selectedFilterValue = "wall", selectedFilterLabel = "Wall-hung" });
        // AddFilter takes filter data built in the test, with the type and value keys and their
        // labels; adding it runs the category search again, which now finds no series.
        TestHost.Run("wait");
        Assert.Null(Results.LastSeriesSearchResult);
        Assert.Equal("We can't seem to find any Categories that match your search for Lavatories",
            TestHost.Find<UIProductCatalogManager>().SearchExceptionReporterDetails.GetComponent<TMPro.TMP_Text>().text);
        // The filter's chip is added even though its search found nothing.
        Assert.Contains("Mounting \uF054 Wall-hung", Chips());
    }
}
