/*
 * Opens a seeded spec through the shell and drives the My Spec panel's drawing cards and the
 * product detail card. Each test seeds the test server through MainSceneTests.Seed or
 * TestHost.NewSpec and NewDrawing, then asserts on the card controllers and on the server's spec
 * data. It covers product pages and paging, hover underline, delete, place, edit, cart, and the
 * detail card's price, files and copy text. Tests that change shared state, such as the UI
 * language, the draft option or added server records, reset it in finally blocks.
 */
using System.IO;
using System.Linq;
using DORRATEC;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>
/// The My Spec panel of an opened spec: its drawing cards and their buttons, and the product
/// detail card a product row opens.
/// </summary>
public class SpecPanelJobTests
{
    /// <summary>
    /// One controller per drawing, taken from the panel manager's own list rather than from the
    /// scene hierarchy.
    /// </summary>
    static UISpecDrawingController[] Cards() => TestHost.Find<UIMySpecManager>().uiSpecDrawingControllers.ToArray();

    /// <summary>
    /// Inactive rows are included; with shownOnly set, only the current page's active rows count.
    /// Rows are returned as product numbers.
    /// </summary>
    static string[] Rows(UISpecDrawingController card, bool shownOnly) =>
        card.panelContainerProduct.GetComponentsInChildren<UISpecProductController>(true).Where(r => !shownOnly || r.gameObject.activeSelf).Select(r => r.productNumber.text).ToArray();

    [Fact]
    public void OpeningASpecShowsACardPerDrawingWithItsProductsPlacedCountAndWhatItStillNeeds()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Card Room"), withPlacedDrawing: true);
        // A second drawing with three products, which the checks below treat as complete because
        // its tooltip comes out empty.
        string complete = TestHost.NewDrawing(spec.Id, "Vanity wall", 41001, 41013, 41021);
        Shell.Open(spec);

        // Cards are matched by drawing id, so their order in the panel does not matter here.
        var (card, second) = (Cards().Single(c => c.Drawing.DrawingID == spec.DrawingId), Cards().Single(c => c.Drawing.DrawingID == complete));
        Assert.Equal(("Sink wall", "x 1"), (card.drawingTitle.text, card.drawingInstanceQuantity.text));
        var row = Assert.Single(card.panelContainerProduct.GetComponentsInChildren<UISpecProductController>(true));
        // The product name is cut to fit the row and ends in "...", while the detail card later
        // shows it in full.
        Assert.Equal(("Aria Wall-Hung L...", "AR-100-W", "Lavatories", "41001"), (row.productName.text, row.productNumber.text, row.productCategory.text, row.productId));
        // The tooltip puts a header line first, then one line for each thing the drawing still
        // needs.
        Assert.Equal("Drawing is incomplete:\nA wall-hung lavatory needs a wall-mounted faucet\nA lavatory needs a drain", card.incompleteDrawingTooltip.tooltipText);
        // Only the incomplete-drawing icon is on; the missing-main-product and no-products icons
        // stay off for this drawing.
        Assert.Equal((true, false, false), (card.incompleteDrawingImage.activeSelf, card.missingMainProductImage.activeSelf, card.noProductsImage.activeSelf));
        // Each card tells its own drawing's needs.
        Assert.Equal(("", false), (second.incompleteDrawingTooltip.tooltipText, second.incompleteDrawingImage.activeSelf));
        Assert.Equal(spec.Name, TestHost.Find<UIMySpecManager>().specTitle.text);

        // The second card's edit button opens its drawing in the editor.
        TestHost.Run("press EditDrawingButton 1");
        Assert.True(TestHost.WaitFor("DrawingEditor"));
        Assert.Equal(complete, DrawingEditorManager.Instance.CurrentDrawing.drawing.id);
    }

    [Fact]
    public void ProductNamesUnderlineWhileThePointerIsOverThem()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Hover Room"), withPlacedDrawing: true);
        Shell.Open(spec);
        // A product row of the drawing's card, and the info button of a generic product's card.
        var row = Assert.Single(Cards()).panelContainerProduct.GetComponentsInChildren<UISpecProductController>(true).First();
        var generic = UIOfflineProductManager.Instance.contentProductListing.GetComponentsInChildren<UIProductDataController>(true).First();
        foreach (var (pointer, name) in new[] { (row.GetComponent<UnityEngine.EventSystems.EventTrigger>(), row.productName),
            (generic.GetComponentInChildren<UnityEngine.EventSystems.EventTrigger>(), generic.headerText) })
        {
            // The EventTrigger's handlers are called directly, with no pointer event data, so no
            // raycast is involved.
            pointer.OnPointerEnter(null);
            Assert.Equal(TMPro.FontStyles.Underline, name.fontStyle);
            pointer.OnPointerExit(null);
            Assert.Equal(TMPro.FontStyles.Normal, name.fontStyle);
        }
    }

    [Fact]
    public void ADrawingNameLosesItsZeroWidthSpacesOnTheServerTooAndLongListsArePaged()
    {
        // A zero-width space follows each word.
        string name = "Vanity\u200B wall\u200B";
        string spec = TestHost.NewSpec("Paged Room"), drawing = TestHost.NewDrawing(spec, name, 41001, 41011, 41021, 41031, 41041, 41051);
        TestHost.Open(spec);

        var card = Assert.Single(Cards());
        Assert.Equal("Vanity wall", card.drawingTitle.text);
        // The server's stored drawing name is stripped as well, not only the card's title.
        Assert.Equal("Vanity wall", (string)TestHost.Server.Specs[long.Parse(spec)].Data["drawings"][0]["name"]);
        // Six products at four per page: the first page shows the first four in order.
        Assert.Equal(new[] { "AR-100-W", "FL-200-DC", "GD-300-C", "BZ-400-S" }, Rows(card, true));
        // On the first page the right arrow is enabled and the left arrow is not.
        Assert.Equal(("1 - 4 of 6 Products", true, false), (card.productQuantity.text, card.FourSlotRightArrow.interactable, card.LeftArrow.interactable));
        TestHost.Press(card.FourSlotRightArrow);
        // The second page holds the remaining 6 - 4 = 2 products, and the right arrow turns off
        // there.
        Assert.Equal(new[] { "PS-500-C", "SG-600-36" }, Rows(card, true));
        Assert.Equal((false, true), (card.FourSlotRightArrow.interactable, card.LeftArrow.interactable));
        TestHost.Press(card.LeftArrow);
        Assert.Equal(("1 - 4 of 6 Products", "AR-100-W"), (card.productQuantity.text, Rows(card, true)[0]));
    }

    [Fact]
    public void DeletingADrawingAsksThenTakesItOffTheRoomThePanelAndTheServer()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Delete Room"), withPlacedDrawing: true);
        Shell.Open(spec);

        TestHost.Press(Assert.Single(Cards()).deleteDrawingButton);
        Assert.True(UIManager.Instance.warningPopUp.gameObject.activeSelf);
        // Nothing is removed until the warning popup's continue button is pressed.
        TestHost.Press(UIManager.Instance.warningPopUp, "OnContinueButtonClicked");
        TestHost.Run("wait");

        Assert.Empty(Cards());
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        Assert.Empty(SpecBuilder.Instance.currentSpec.drawings);
        // The drawing is gone from the panel, the scene, the builder's spec model and the server's
        // stored data.
        Assert.Empty(TestHost.Server.Specs[long.Parse(spec.Id)].Data["drawings"].AsArray());
    }

    [Fact]
    public void ClickingACardBuildsTheDrawingAndPicksItUpToPlace()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Place Room"), withPlacedDrawing: true);
        Shell.Open(spec);

        // Pressing the card itself builds the drawing and hands it to the placer, which holds it
        // until it is placed or released.
        TestHost.Press(Assert.Single(Cards()));
        TestHost.Run("wait");

        Assert.NotEqual(DrawingPlacer.PlacementMode.None, DrawingPlacer.Instance.placementMode);
        var held = DrawingPlacer.Instance.GetSelectedDrawing();
        Assert.Equal(spec.DrawingId, held.drawing.id);
        // The main product's object name combines category, bracketed product name and product id.
        Assert.Equal("Lavatories_[Aria Wall-Hung Lavatory]_41001", held.mainProduct.name);
        // A right click lets go of it.
        TestHost.Run("mouse 10 10 1", "wait");
        Assert.False(DrawingPlacer.movingObject);
    }

    [Fact]
    public void EditOpensTheDrawingEditorOnTheCardsDrawing()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Edit Room"), withPlacedDrawing: true);
        Shell.Open(spec);

        TestHost.Press(Assert.Single(Cards()).editDrawingButton);
        TestHost.Run("wait");

        Assert.True(TestHost.WaitFor("DrawingEditor"), "no DrawingEditor state");
        Assert.Equal(spec.DrawingId, DrawingEditorManager.Instance.CurrentDrawing.drawing.id);
    }

    [Fact]
    public void AddToCartPutsTheDrawingInTheShoppingCartAndRemoveTakesItOut()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Cart Room"), withPlacedDrawing: true);
        Shell.Open(spec);
        var card = Assert.Single(Cards());

        TestHost.Press(card.addToCartButton);
        TestHost.Run("wait");
        Assert.True(UIEcommerceManager.Instance.CheckIfDrawingIsInCart(card));
        Assert.Equal((true, false, true), (card.isOnCart, card.addToCartButton.gameObject.activeSelf, card.removeFromCartButton.gameObject.activeSelf));
        // The shared cart counter follows both steps: 1 after adding, 0 after removing.
        Assert.Equal("1", UIManager.Instance.shoppingCartCountText.text);

        TestHost.Press(card.removeFromCartButton);
        TestHost.Run("wait");
        Assert.False(UIEcommerceManager.Instance.CheckIfDrawingIsInCart(card));
        Assert.False(card.isOnCart);
        Assert.Equal("0", UIManager.Instance.shoppingCartCountText.text);
    }

    [Fact]
    public void AProductRowOpensItsDetailCardWithThePriceOfTheOfficesCountry()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Detail Room"), withPlacedDrawing: true);
        Shell.Open(spec);

        TestHost.Press(Assert.Single(Cards()).panelContainerProduct.GetComponentInChildren<UISpecProductController>());
        TestHost.Run("wait");

        var card = UIManager.Instance.uiSpecProductDetailManager;
        // The detail card shows and hides through its CanvasGroup alpha: 1 is shown and 0 is
        // hidden.
        Assert.Equal(1, card.canvasGroup.alpha);
        // The price is given in the currency of the seeded spec's country.
        Assert.Equal(("Aria Wall-Hung Lavatory, Northshore", "AR-100-W", "Northshore", "List Price:525.15 CAD"),
            (card.productTitle.text, card.productNumber.text, card.manufacturerName.text, card.priceForProduct.text));
        string Column(Transform column) => string.Join(",", column.GetComponentsInChildren<UIProductDataController>(true).Select(d => d.headerText.text + ":" + d.dataText.text));
        Assert.Equal(("Mounting:Wall-hung", "Material:Vitreous china"), (Column(card.containerColumn1), Column(card.containerColumn2)));
        // The product has a Revit file and a spec sheet and is not a draft.
        Assert.Equal((true, true, false), (card.downloadRevitFileButton.activeSelf, card.downloadSpecSheetButton.activeSelf, card.draftTag.activeSelf));

        // In French, with no French files, the series' files of no language are offered.
        try
        {
            // The language change is undone in finally so later tests run in English.
            LocalizationManager.CurrentLanguage = "French";
            TestHost.Run("wait");
            // The card is reopened after the switch so it loads its files again for French.
            TestHost.Press(Cards().First().panelContainerProduct.GetComponentInChildren<UISpecProductController>());
            TestHost.Run("wait");
            Assert.Equal((1f, true, true), (card.canvasGroup.alpha, card.downloadRevitFileButton.activeSelf, card.downloadSpecSheetButton.activeSelf));
        }
        finally
        {
            LocalizationManager.CurrentLanguage = "English";
        }
    }

    [Fact]
    public void TheDetailCardCopiesItsTextAndDownloadsTheRevitFileAndSpecSheet()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Copy Room"), withPlacedDrawing: true);
        Shell.Open(spec);
        // The first instantiated product row is pressed by its object name and index.
        TestHost.Run("press \"SpecProduct(Clone)\" 0", "wait");

        foreach (var button in new[] { "OnCopyButtonPressed", "OnDownloadRevitFileButtonPressed", "OnDownloadSpecSheetButtonPressed" })
            TestHost.Press(UIManager.Instance.uiSpecProductDetailManager, button);
        TestHost.Run("wait");

        // The copied text lists title, number, manufacturer and price, then a Features header,
        // then each header and value pair, each block followed by a blank line.
        Assert.Equal("Aria Wall-Hung Lavatory, Northshore\nAR-100-W\nNorthshore\nList Price:525.15 CAD\n\nFeatures\n\nMounting\nWall-hung\n\nMaterial\nVitreous china\n\n",
            GUIUtility.systemCopyBuffer);
        // The Revit file is saved byte-for-byte from the server's file, named by product number
        // with .rfa.
        Assert.Equal(TestHost.Server.Files["rfa-ar-100"].Bytes, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Revit", "AR-100-W.rfa")));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Spec Sheets", "AR-100-W.pdf")));
    }

    [Fact]
    public void APricesCurrencyFollowsTheSpecsCountryAndOtherCountriesShowNone()
    {
        // Seeds a new spec whose address names the given country id, opens it, opens the first
        // product's detail card and returns the price text.
        string Price(long countryId, string country)
        {
            var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Priced Room"));
            TestHost.Server.Specs[long.Parse(spec.Id)].Data["address"] = new System.Text.Json.Nodes.JsonObject
            {
                ["country"] = new System.Text.Json.Nodes.JsonObject { ["id"] = countryId, ["value"] = country },
                ["city"] = new System.Text.Json.Nodes.JsonObject { ["id"] = 1, ["value"] = "Springfield" },
            };
            Shell.Open(spec);
            TestHost.Run("press \"SpecProduct(Clone)\" 0", "wait");
            return UIManager.Instance.uiSpecProductDetailManager.priceForProduct.text;
        }

        Assert.Equal("List Price:389.00 USD", Price(6252001, "United States"));
        // A country with no price for the product shows a dash in place of an amount and currency.
        Assert.Equal("List Price: - ", Price(2635167, "United Kingdom"));
    }

    [Fact]
    public void ADraftProductsCardPublishesItsSeriesAfterAsking()
    {
        // NextId gives ids unused by the seeded catalogue.
        long seriesId = TestHost.Server.NextId(), productId = TestHost.Server.NextId();
        // The draft series is cloned from an existing series so it carries real fields, then
        // marked as a draft with draftParentId 0.
        var series = TestHost.Server.FindSeries(31002).DeepClone().AsObject();
        (series["id"], series["draft"], series["draftParentId"]) = (seriesId, true, 0L);
        // The cloned product is moved onto the draft series and marked as a draft too.
        var product = TestHost.Server.Products.First(p => (long)p["id"] == 41011).DeepClone().AsObject();
        (product["id"], product["series"], product["draft"]) = (productId, seriesId, true);
        TestHost.Server.Series.Add(series);
        TestHost.Server.Products.Add(product);
        try
        {
            string spec = TestHost.NewSpec("Draft Room");
            TestHost.NewDrawing(spec, "Faucet", productId);
            TestHost.Open(spec);
            // A tester's debug panel shows drafts.
            TestHost.Run("set SROptions.Current.ShowDrafts true", "press \"SpecProduct(Clone)\" 0", "wait");
            var card = UIManager.Instance.uiSpecProductDetailManager;
            Assert.True(card.draftTag.activeSelf && card.publishDraftButton.activeSelf);

            TestHost.Press(card, "OnPublishDraftButtonPressed");
            TestHost.Press(UIManager.Instance.warningPopUp, "OnContinueButtonClicked");
            TestHost.Run("wait");

            // The series object is the one in the server's list, so the publish shows up on this
            // local reference.
            Assert.False((bool)series["draft"]);
            Assert.Equal((false, 0f), (card.draftTag.activeSelf, card.canvasGroup.alpha));
        }
        finally
        {
            // Resetting the option and removing the added records keeps drafts out of later tests.
            SROptions.Current.ShowDrafts = false;
            TestHost.Server.Series.Remove(series);
            TestHost.Server.Products.Remove(product);
        }
    }
}
