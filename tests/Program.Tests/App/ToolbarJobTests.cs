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
    static MainSceneTests.Seed.Made OpenSpec()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Toolbar Room"), withPlacedDrawing: true);
        Shell.Open(spec);
        Assert.Single(SpecSceneManager.Instance.drawingsInScene);
        return spec;
    }

    static JsonNode StoredConfig(MainSceneTests.Seed.Made spec) => TestHost.Server.Specs[long.Parse(spec.Id)].Config["config"];

    [Fact]
    public void SaveAsksFirstThenStoresTheRoomAsItIsNow()
    {
        var spec = OpenSpec();
        TestHost.Run("call MainScreenController.OnEraseButtonPressed", "wait");

        // Closing the question stores nothing, and the next save asks again.
        TestHost.Run("call MainScreenController.OnSaveSpecRemotelyButtonPressed", "wait");
        Assert.True(UIManager.Instance.warningPopUp.gameObject.activeSelf);
        TestHost.Run("call UIWarningWindow.OnCancelButtonClicked", "wait");
        Assert.Single(StoredConfig(spec)["drawingsInstances"].AsArray());

        TestHost.Run("call MainScreenController.OnSaveSpecRemotelyButtonPressed", "call UIWarningWindow.OnContinueButtonClicked", "wait");
        Assert.Empty(StoredConfig(spec)["drawingsInstances"].AsArray());
        Assert.Equal("1001", StoredConfig(spec)["modifiedBy"].ToString());
        Assert.False(UIManager.Instance.warningPopUp.gameObject.activeSelf);
    }

    [Fact]
    public void SaveAndQuitStoresTheRoomThenEnds()
    {
        var spec = OpenSpec();
        TestHost.Run("call MainScreenController.OnEraseButtonPressed", "call MainScreenController.OnSaveAndExitButtonPressed", "wait");

        Assert.True(Host.Ended);
        Assert.Empty(StoredConfig(spec)["drawingsInstances"].AsArray());
    }

    [Fact]
    public void EraseAllRemovesEveryDrawingThenUndoAndRedoFollow()
    {
        OpenSpec();
        TestHost.Run("call MainScreenController.OnEraseButtonPressed", "wait");
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);

        TestHost.Run("call MainScreenController.OnUndoButtonPressed", "wait");
        var back = Assert.Single(SpecSceneManager.Instance.drawingsInScene);
        Assert.Equal(new Vector3(0, 0, 1.4f), back.transform.position);
        TestHost.Run("call MainScreenController.OnRedoButtonPressed", "wait");
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
    }

    [Fact]
    public void InTheRoomEditorUndoAndRedoTakeTheRoomsOwnHistory()
    {
        OpenSpec();
        TestHost.Run("call MainScreenController.OnEraseButtonPressed", "call UIViews.SetOrthoView", "wait");
        Assert.True(TestHost.WaitFor("RoomEdit2D"));
        int corners = RoomManager.Instance.currentRoomDefinition.wallProperties.Count;
        TestHost.Run("set UIDeletePoint.id 1", "call UIDeletePoint.RemoveWallPoint", "wait");
        Assert.Equal(corners - 1, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);

        TestHost.Run("call MainScreenController.OnUndoButtonPressed", "wait");
        Assert.Equal(corners, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        TestHost.Run("call MainScreenController.OnRedoButtonPressed", "wait");
        Assert.Equal(corners - 1, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);
    }

    [Fact]
    public void SyncTakesTheConfigSavedElsewhereIntoTheRoom()
    {
        var spec = OpenSpec();
        var config = StoredConfig(spec).DeepClone();
        config["drawingsInstances"][0]["drawingPosition"]["x"] = 1.0;
        config["modifiedDate"] = DateTime.Now.AddMinutes(1).ToString();
        TestHost.Api(HttpMethod.Patch, "/spec/" + spec.Id + "/dorratecConfig", new JsonObject { ["config"] = config });

        TestHost.Run("call UIManager.CheckForSyncUpdates", "wait");
        Assert.True(UIManager.Instance.syncPanel.activeSelf);
        TestHost.Run("call MainScreenController.OnSyncSpecDORRATECConfigButtonPressed", "wait");

        Assert.Equal(new Vector3(1, 0, 1.4f), Assert.Single(SpecSceneManager.Instance.drawingsInScene).transform.position);
        Assert.Equal((false, false), (UIManager.Instance.syncPanel.activeSelf, UIManager.Instance.syncLoadingPanel.activeSelf));
    }

    [Fact]
    public void DashboardGoesBackToTheSpecListAndEmptiesTheRoom()
    {
        var spec = OpenSpec();
        TestHost.Run("call MainScreenController.OnDashboardButtonPressed", "wait");

        Assert.True(TestHost.WaitFor("SpecSelection"));
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        Assert.True(UIManager.Instance.uiSpecSelectionManager.gameObject.activeSelf);
        Assert.Single(StoredConfig(spec)["drawingsInstances"].AsArray());
    }

    [Fact]
    public void TheCartOpensFromTheToolbarWithTheDrawingsPutInItAndClosesBackToTheRoom()
    {
        OpenSpec();
        var cart = TestHost.Find<UIEcommerceManager>().GetComponent<CanvasGroup>();
        Assert.Equal(0f, cart.alpha);
        TestHost.Press(TestHost.Find<UISpecDrawingController>().addToCartButton);
        Assert.Equal("1", UIManager.Instance.shoppingCartCountText.text);

        TestHost.Run("press Cart");
        Assert.True(TestHost.WaitFor("EcommerceSummary"));
        TestHost.Run("wait");
        Assert.Equal((1f, true), (cart.alpha, cart.interactable));
        Assert.Equal("Sink wall", UIEcommerceManager.Instance.cartItemRows.Single().titleText.text);

        TestHost.Run("press CloseCart");
        Assert.True(TestHost.WaitFor("RoomEdit3D"));
        TestHost.Run("wait");
        Assert.Equal(0f, cart.alpha);
    }

    [Fact]
    public void TheLeftMenuSlidesAwayAndBackWithItsArrow()
    {
        OpenSpec();
        var toolbar = TestHost.Find<MainScreenController>();
        var arrow = toolbar.buttonShowHideMenu;
        TestHost.Run("call UISpecProductController.SpecProductSelected", "wait");

        TestHost.Run("call MainScreenController.OnShowHideLeftMenuButtonPressed");
        Assert.False(arrow.GetComponent<UnityEngine.UI.Button>().interactable);
        TestHost.Run("wait");
        Assert.Equal((-200f, true), (toolbar.leftMenu.anchoredPosition.x, arrow.GetComponent<UnityEngine.UI.Button>().interactable));
        Assert.Same(arrow.rightArrow, arrow.arrowIcon.sprite);
        Assert.Equal(0, UIManager.Instance.uiSpecProductDetailManager.canvasGroup.alpha);

        TestHost.Run("call MainScreenController.OnShowHideLeftMenuButtonPressed", "wait");
        Assert.Equal(200f, toolbar.leftMenu.anchoredPosition.x);
        Assert.Same(arrow.leftArrow, arrow.arrowIcon.sprite);
    }
}
