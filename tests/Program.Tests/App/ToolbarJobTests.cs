/*
 * Scripts the room screen's toolbar through TestHost.Run command strings, such as "press
 * OnEraseButtonPressed" followed by "wait". Each test then checks the live scene through the scene
 * managers and the saved spec on the test server. Every test starts from OpenSpec, which seeds a
 * uniquely named spec with one placed drawing and opens it. StoredConfig reads only what the
 * server holds, so a test can tell the live room apart from what was saved. Many tests erase first
 * so that a save shows up as an empty drawingsInstances array.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// The room screen's toolbar (MainScreenController's buttons) on a spec opened from the spec list,
/// with the seeded drawing placed in its room.
/// </summary>
public class ToolbarJobTests
{
    /// <summary>
    /// Seeds and opens the spec; the Single assert checks the room starts with exactly one drawing,
    /// so later Empty or Single checks show the effect of the button pressed.
    /// </summary>
    static MainSceneTests.Seed.Made OpenSpec()
    {
        // The unique name keeps this spec apart from specs made by other tests.
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Toolbar Room"), withPlacedDrawing: true);
        Shell.Open(spec);
        Assert.Single(SpecSceneManager.Instance.drawingsInScene);
        return spec;
    }

    /// <summary>
    /// Parses the spec's string Id into the server's numeric key and returns the nested "config"
    /// node; this reflects the last save, not the scene.
    /// </summary>
    static JsonNode StoredConfig(MainSceneTests.Seed.Made spec) => TestHost.Server.Specs[long.Parse(spec.Id)].Config["config"];

    [Fact]
    public void SaveAsksFirstThenStoresTheRoomAsItIsNow()
    {
        var spec = OpenSpec();
        // Erasing makes the live room (zero drawings) differ from the stored one (one drawing), so
        // a later save is visible in the stored config.
        TestHost.Run("press OnEraseButtonPressed", "wait");

        // Closing the question stores nothing, and the next save asks again.
        TestHost.Run("press OnSaveSpecRemotelyButtonPressed", "wait");
        // Saving does not store at once: the warning pop-up must be answered first.
        Assert.True(UIManager.Instance.warningPopUp.gameObject.activeSelf);
        TestHost.Run("press OnCancelButtonClicked", "wait");
        // After cancel the stored config still holds its one drawing, so nothing was written.
        Assert.Single(StoredConfig(spec)["drawingsInstances"].AsArray());

        // The second save asks again; continuing writes the erased room.
        TestHost.Run("press OnSaveSpecRemotelyButtonPressed", "press OnContinueButtonClicked", "wait");
        Assert.Empty(StoredConfig(spec)["drawingsInstances"].AsArray());
        // modifiedBy is the signed-in user's id, 1001, the id the account tests also expect for
        // the seeded account.
        Assert.Equal("1001", StoredConfig(spec)["modifiedBy"].ToString());
        Assert.False(UIManager.Instance.warningPopUp.gameObject.activeSelf);
    }

    [Fact]
    public void SaveAndQuitStoresTheRoomThenEnds()
    {
        var spec = OpenSpec();
        // Erase and save-and-exit go in one Run before the wait, so the exit path itself must
        // store the erased room before the host ends.
        TestHost.Run("press OnEraseButtonPressed", "press OnSaveAndExitButtonPressed", "wait");

        Assert.True(Host.Ended);
        Assert.Empty(StoredConfig(spec)["drawingsInstances"].AsArray());
    }

    [Fact]
    public void EraseAllRemovesEveryDrawingThenUndoAndRedoFollow()
    {
        OpenSpec();
        // Erase all empties the scene's whole drawing list.
        TestHost.Run("press OnEraseButtonPressed", "wait");
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);

        TestHost.Run("press OnUndoButtonPressed", "wait");
        // Undo rebuilds the drawing at its seeded position (0, 0, 1.4), not only a drawing
        // somewhere.
        var back = Assert.Single(SpecSceneManager.Instance.drawingsInScene);
        Assert.Equal(new Vector3(0, 0, 1.4f), back.transform.position);
        TestHost.Run("press OnRedoButtonPressed", "wait");
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
    }

    [Fact]
    public void InTheRoomEditorUndoAndRedoTakeTheRoomsOwnHistory()
    {
        OpenSpec();
        // The drawing is erased before switching to the 2D view, so the Empty check after undo
        // shows that the room editor's undo leaves the drawing history alone.
        TestHost.Run("press OnEraseButtonPressed", "press SetOrthoView", "wait");
        Assert.True(TestHost.WaitFor("RoomEdit2D"));
        // One wall property per corner, so deleting a corner lowers this count by one.
        int corners = RoomManager.Instance.currentRoomDefinition.wallProperties.Count;
        TestHost.Press(UIRoomEditor.instance.followPoints[1]);   // the corner's marker shows its delete button
        TestHost.Run("press DeletePoint", "wait");
        Assert.Equal(corners - 1, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);

        // Undo here restores the deleted corner.
        TestHost.Run("press OnUndoButtonPressed", "wait");
        Assert.Equal(corners, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);
        // The drawings stay erased, so the undo did not reach back into the drawing history.
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        TestHost.Run("press OnRedoButtonPressed", "wait");
        Assert.Equal(corners - 1, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);
    }

    [Fact]
    public void SyncTakesTheConfigSavedElsewhereIntoTheRoom()
    {
        var spec = OpenSpec();
        // DeepClone keeps edits off the server's stored node until the PATCH sends them.
        var config = StoredConfig(spec).DeepClone();
        config["drawingsInstances"][0]["drawingPosition"]["x"] = 1.0;
        // A modifiedDate one minute ahead makes the stored config newer than the one the room was
        // opened with.
        config["modifiedDate"] = DateTime.Now.AddMinutes(1).ToString();
        // The change goes through the API, not by writing to the server's memory directly.
        TestHost.Api(HttpMethod.Patch, "/spec/" + spec.Id + "/dorratecConfig", new JsonObject { ["config"] = config });

        // The sync check shows the sync panel instead of applying the newer config straight away.
        TestHost.Run("press CheckForSyncUpdates", "wait");
        Assert.True(UIManager.Instance.syncPanel.activeSelf);
        TestHost.Run("press OnSyncSpecDORRATECConfigButtonPressed", "wait");

        // The drawing now stands at x = 1 from the patched config, keeping y 0 and z 1.4. Both
        // sync panels end closed.
        Assert.Equal(new Vector3(1, 0, 1.4f), Assert.Single(SpecSceneManager.Instance.drawingsInScene).transform.position);
        Assert.Equal((false, false), (UIManager.Instance.syncPanel.activeSelf, UIManager.Instance.syncLoadingPanel.activeSelf));
    }

    [Fact]
    public void DashboardGoesBackToTheSpecListAndEmptiesTheRoom()
    {
        var spec = OpenSpec();
        TestHost.Run("press OnDashboardButtonPressed", "wait");

        Assert.True(TestHost.WaitFor("SpecSelection"));
        // Leaving for the dashboard empties the scene but saves nothing; the stored config keeps
        // its one drawing.
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        Assert.True(UIManager.Instance.uiSpecSelectionManager.gameObject.activeSelf);
        Assert.Single(StoredConfig(spec)["drawingsInstances"].AsArray());
    }

    [Fact]
    public void TheCartOpensFromTheToolbarWithTheDrawingsPutInItAndClosesBackToTheRoom()
    {
        OpenSpec();
        // The cart's visibility is read from its CanvasGroup alpha, which is 0 while hidden.
        var cart = TestHost.Find<UIEcommerceManager>().GetComponent<CanvasGroup>();
        Assert.Equal(0f, cart.alpha);
        TestHost.Press(TestHost.Find<UISpecDrawingController>().addToCartButton);
        // The count text updates right after the press, with no wait.
        Assert.Equal("1", UIManager.Instance.shoppingCartCountText.text);

        TestHost.Run("press Cart");
        Assert.True(TestHost.WaitFor("EcommerceSummary"));
        // The cart reaches alpha 1 and becomes interactable only after a wait that follows the
        // state change.
        TestHost.Run("wait");
        Assert.Equal((1f, true), (cart.alpha, cart.interactable));
        // The single cart row carries the seeded drawing's title.
        Assert.Equal("Sink wall", UIEcommerceManager.Instance.cartItemRows.Single().titleText.text);

        TestHost.Run("press CloseCart");
        Assert.True(TestHost.WaitFor("RoomEdit3D"));
        TestHost.Run("wait");
        // Closing the cart returns to the 3D room and hides the cart again.
        Assert.Equal(0f, cart.alpha);
    }

    [Fact]
    public void TheLeftMenuSlidesAwayAndBackWithItsArrow()
    {
        OpenSpec();
        var toolbar = TestHost.Find<MainScreenController>();
        var arrow = toolbar.buttonShowHideMenu;
        // Opening a product first makes its detail panel show, so the slide can be seen to fade it
        // to alpha 0.
        TestHost.Press(TestHost.Find<UISpecProductController>());
        TestHost.Run("wait");

        TestHost.Run("press OnShowHideLeftMenuButtonPressed");
        // Before the wait, the arrow's button is disabled while the menu slides.
        Assert.False(arrow.GetComponent<UnityEngine.UI.Button>().interactable);
        TestHost.Run("wait");
        // Hidden, the menu sits at x = -200, the arrow is enabled again and it shows the
        // right-pointing sprite.
        Assert.Equal((-200f, true), (toolbar.leftMenu.anchoredPosition.x, arrow.GetComponent<UnityEngine.UI.Button>().interactable));
        Assert.Same(arrow.rightArrow, arrow.arrowIcon.sprite);
        Assert.Equal(0, UIManager.Instance.uiSpecProductDetailManager.canvasGroup.alpha);

        TestHost.Run("press OnShowHideLeftMenuButtonPressed", "wait");
        // Shown again, the menu sits at x = 200 with the left-pointing sprite.
        Assert.Equal(200f, toolbar.leftMenu.anchoredPosition.x);
        Assert.Same(arrow.leftArrow, arrow.arrowIcon.sprite);
    }
}
