using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The drawing editor: a drawing opened from its My Spec card or started new, products added as
/// the catalogue adds them and removed from the editor's list, the accessibility toggle, the
/// search for what the drawing still needs, leaving without saving, and saving to the server; the
/// editor's camera zooming, moving aside for a closed panel and orbiting on a drag.
/// </summary>
public class DrawingEditorTests
{
    static readonly float Standard = Utils.InchToMetre(34f);

    static UISpecDrawingController Card(string drawingId) =>
        Object.FindObjectsOfType<UISpecDrawingController>().Single(c => c.Drawing.DrawingID == drawingId);

    static DrawingEditorManager Editor => DrawingEditorManager.Instance;

    // The drawing's card's edit button.
    static void Edit(string drawingId)
    {
        TestHost.Press(Card(drawingId), "EditDrawingButton");
        Assert.True(TestHost.WaitFor("DrawingEditor"), "no DrawingEditor state");
        TestHost.Run("wait");
    }

    // As the catalogue adds a product: its data and its model from the product's bundle.
    static void Add(long productId)
    {
        var rds = UIManager.Instance.remoteDataService;
        var product = TestHost.Await(rds.GetProductAsync(productId.ToString()));
        var model = TestHost.Await(rds.DownloadProductAssetAsync(product.id.ToString(), product.series.ToString(),
            product.file.unity.windows.assetBundle, product.file.unity.windows.assetBundleVersion));
        Editor.AddProductToCurrentDrawing(product, model);
        TestHost.Run("wait");
    }

    static long[] Products(TaltaTia.Remote.Types.SpecResult.SpecDrawing drawing) => drawing.products.Select(p => p.id).ToArray();

    [Fact]
    public void ADrawingOpenedFromItsCardIsEditedApartAndLeavingWithoutSavingDropsTheChanges()
    {
        var spec = Room.Seed(new[] { new long[] { 41002 } }, (0, new Vector3(0, Standard, 1.5f)));
        Room.Open(spec);
        var placed = Room.Placed(spec.DrawingIds[0], "1");

        Edit(spec.DrawingIds[0]);
        var edited = Editor.CurrentDrawing;
        // A copy of its own under the editor's root, centred on the lavatory's box.
        Assert.Equal(("Drawing_[Drawing 1]_" + spec.DrawingIds[0] + "_2", Editor.DrawingRoot), (edited.name, edited.transform.parent));
        Assert.True(new Vector3(0, -0.1f, 0) == edited.transform.localPosition, edited.transform.localPosition.ToString());
        Assert.Equal("Drawing 1\n", TestHost.Run("get UIDrawingEditor.drawingNameField"));

        Add(41011);
        // Left while a search typed in the catalogue is still running.
        TestHost.Run("set UIProductSearch.inpfSearchBarContents FL-200", "press ExitDrawingEditorWithoutSaving");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        // The spec, the server and the room keep the drawing as it was.
        Assert.Equal(new[] { 41002L }, Products(SpecBuilder.Instance.GetDrawingInSpec(spec.DrawingIds[0])));
        Assert.Single(Room.StoredDrawing(spec.Id, spec.DrawingIds[0])["products"].AsArray());
        Assert.Single(placed.products);

        // Left, the editor is undone: the room stays, the left tabs take presses again and the
        // catalogue has the room's navigation back.
        Assert.DoesNotContain("is not interactable", TestHost.Run("wait 1", "press MySpecTab"));
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit3D"));
        var results = TestHost.Find<UIRightProductResultDisplay>();
        Assert.Equal(results.RoomEditorNavigationOptions, results.RoomEditorNavigationOptions.parent.GetChild(results.RoomEditorNavigationOptions.parent.childCount - 1));
        // The search ended with the editor: its results never reach the catalogue.
        Assert.Empty(TestHost.Find<UISearchResultsController>().LastProductSearchResult);
        // A new drawing discarded by the leave button is not kept in the spec.
        TestHost.Run("press NewDrawing");
        Assert.True(TestHost.WaitFor("DrawingEditor"), "no DrawingEditor state");
        var discarded = Editor.CurrentDrawing;
        TestHost.Run("wait", "press ExitDrawingEditorWithoutSaving");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        Assert.DoesNotContain("is not interactable", TestHost.Run("wait 1", "press RoomTemplatesTab"));
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit3D"));
        Assert.DoesNotContain(SpecBuilder.Instance.drawingObjectsInSpec, d => ReferenceEquals(d, discarded));
        Assert.Equal(spec.DrawingIds, Object.FindObjectsOfType<UISpecDrawingController>().Select(c => c.Drawing.DrawingID));
    }

    [Fact]
    public void ProductsAddedAndRemovedRebuildTheDrawingAndTheCatalogueSearchesWhatItStillNeeds()
    {
        var spec = Room.Seed(new[] { new long[] { 41002 } });
        Room.Open(spec);
        Edit(spec.DrawingIds[0]);
        var search = UIManager.Instance.uiProductCatalogManager;

        Add(41011);
        Assert.Equal(new[] { "Lavatories_[Aria Undercounter Lavatory]_41002", "Faucets_[Flow Deck Faucet Chrome]_41011" }, Editor.CurrentDrawing.products.Select(p => p.name));
        Assert.Equal("FaucetDeck", Editor.CurrentDrawing.products[1].transform.parent.name);
        Assert.Equal(new[] { 41002L, 41011L }, Products(SpecBuilder.Instance.GetDrawingInSpec(spec.DrawingIds[0])));
        // The undercounter lavatory with its faucet still needs a drain: the catalogue shows drains.
        Assert.Equal("Drains", search.ProductSearch.LastSearchedCategory);
        Assert.Equal(new[] { 31003L }, search.SearchResultsController.LastSeriesSearchResult.Select(s => s.id));

        // The faucet's entry in the editor's list removes it.
        var faucet = Object.FindObjectsOfType<UIProductEditorController>().Single(c => c.Product.id == 41011);
        TestHost.Press(faucet, "ClickedThisProduct");
        TestHost.Press(faucet, "RemoveProduct");
        TestHost.Run("wait");
        Assert.Equal(new[] { "Lavatories_[Aria Undercounter Lavatory]_41002" }, Editor.CurrentDrawing.products.Select(p => p.name));
        Assert.Equal(new[] { 41002L }, Products(SpecBuilder.Instance.GetDrawingInSpec(spec.DrawingIds[0])));
        Assert.Equal("Faucets", search.ProductSearch.LastSearchedCategory);
    }

    [Fact]
    public void SavingAnEditedDrawingStoresItAndRebuildsItsPlacedInstances()
    {
        var spec = Room.Seed(new[] { new long[] { 41002 } }, (0, new Vector3(-1, Standard, 1.5f)), (0, new Vector3(1, Standard, 1.5f)));
        // A spec of a project: the accessibility toggle is offered.
        Pz.NewProject(TestHost.Unique("Vanities"), false, long.Parse(spec.Id));
        Room.Open(spec);
        Edit(spec.DrawingIds[0]);

        Add(41011);
        TestHost.Press(TestHost.Find<UIADAToggleController>().toggle);
        TestHost.Run("set UIDrawingEditor.drawingNameField Vanity", "press SaveDrawingChanges", "wait");

        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        var stored = Room.StoredDrawing(spec.Id, spec.DrawingIds[0]);
        Assert.Equal(("Vanity", true), ((string)stored["name"], (bool)stored["useAccessibilityStandard"]));
        Assert.Equal(new[] { 41002L, 41011L }, stored["products"].AsArray().Select(p => (long)p["id"]));
        // Both placed instances are rebuilt with the faucet, where they were.
        Assert.Equal(new[] { ("1", -1f, 2), ("2", 1f, 2) },
            Room.Scene.drawingsInScene.Select(d => (d.drawingObjectInstanceId, d.transform.position.x, d.products.Count)).OrderBy(d => d.drawingObjectInstanceId));
        Assert.Equal("Vanity", Card(spec.DrawingIds[0]).drawingTitle.text);
    }

    // The catalogue's card of the series found for the product number, clicked, and the options
    // picked with their answers' buttons.
    static void Show(string productNumber, string card, params (string attribute, string value)[] picks)
    {
        if (productNumber != null) TestHost.Run("set UIProductSearch.inpfSearchBarContents " + productNumber, "wait");
        TestHost.Press(Object.FindObjectsOfType<UISearchResultCard>().Single(c => c.txtName.text.StartsWith(card)), "OnCardClicked");
        TestHost.Run("wait");
        foreach (var (attribute, value) in picks)
        {
            var option = TestHost.Find<UISearchResultOptionsManager>().Options.Single(o => o.attributeName.text == attribute);
            TestHost.Press(option.Answers.Single(a => a.attributeLabel.text == value).toggle);
            TestHost.Run("wait");
        }
    }

    [Fact]
    public void ANewDrawingFromMySpecTakesTheCataloguesProductsAndIsCreatedOnTheServerWhenSaved()
    {
        var spec = Room.Seed(new long[0][]);
        Room.Open(spec);

        // My Spec's "add drawing": an empty drawing "0" in the spec, open in the editor.
        TestHost.Run("press NewDrawing", "wait");
        Assert.True(TestHost.WaitFor("DrawingEditor"), "no DrawingEditor state");
        Assert.Equal("0", Editor.CurrentDrawing.drawing.id);
        Assert.Equal(new[] { "0" }, SpecBuilder.Instance.currentSpec.drawings.Select(d => d.id));

        // The lavatory, then a faucet of the series searched for it next, each added with the
        // result's button; the faucet's entry in the strip takes it out again.
        Show("AR-100", "Aria Wall-Hung Lavatory", ("Mounting", "Wall-hung"));
        TestHost.Run("press AddProductToDrawing", "wait");
        Show(null, "Flow Faucet", ("Mounting", "Wall-mounted"), ("Finish", "Polished chrome"));
        TestHost.Run("press AddProductToDrawing", "wait");
        Assert.Equal(new[] { 41001L, 41013L }, Products(Editor.CurrentDrawing.drawing));
        var faucet = Object.FindObjectsOfType<UIProductEditorController>().Single(c => c.Product.id == 41013);
        TestHost.Press(faucet, "ClickedThisProduct");
        TestHost.Press(faucet, "RemoveProduct");
        TestHost.Run("set UIDrawingEditor.drawingNameField \"Staff Sink\"", "press SaveDrawingChanges", "wait");

        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        var stored = Assert.Single(TestHost.Server.Specs[long.Parse(spec.Id)].Data["drawings"].AsArray());
        Assert.Equal("Staff Sink", (string)stored["name"]);
        Assert.Equal(new[] { 41001L }, stored["products"].AsArray().Select(p => (long)p["id"]));
        // The saved drawing under its server id, and the blank one that leaving the editor prepares.
        Assert.Equal(new[] { (string)stored["id"], "0" }, SpecBuilder.Instance.currentSpec.drawings.Select(d => d.id));
    }

    [Fact]
    public void ItsCameraZoomsWithinItsBoundsShiftsBesideAClosedPanelAndADragOrbitsTheDrawing()
    {
        var spec = Room.Seed(new[] { new long[] { 41002 } });
        Room.Open(spec);
        Edit(spec.DrawingIds[0]);
        var camera = Editor.drawingEditorCamera.transform;
        // 4 m out, looking down 20°, between the two open panels.
        Assert.True(new Vector3(0, 0, -4) == camera.localPosition, camera.localPosition.ToString());
        Assert.Equal(20f, camera.parent.localEulerAngles.x, 3);

        // The wheel zooms half a metre a step, a step past 1 m or 10 m is ignored.
        float Zoom(int steps)
        {
            TestHost.Run("scroll " + steps, "wait 2");
            return (float)System.Math.Round(camera.localPosition.z, 2);
        }
        Assert.Equal(new[] { -1.5f, -1.5f, -4f, -6.5f, -9f, -9f }, new[] { 5, 5, -5, -5, -5, -5 }.Select(Zoom));

        // With the left menu closed it moves a fifth of its distance aside.
        TestHost.Run("press OnShowHideLeftMenuButtonPressed", "wait 2");
        Assert.Equal(1.8f, camera.localPosition.x, 3);

        // A drag right and up turns the drawing left and the camera further down onto it.
        TestHost.Run("mouse 900 500");
        InputSimulation.MouseButton(0, true);
        TestHost.Run("mouse 900 500", "mouse 1000 550");
        InputSimulation.MouseButton(0, false);
        TestHost.Run("mouse 1000 550", "wait 3");
        Assert.Equal(340f, Editor.DrawingRoot.localEulerAngles.y, 1);
        Assert.Equal(30f, camera.parent.localEulerAngles.x, 1);
    }
}
