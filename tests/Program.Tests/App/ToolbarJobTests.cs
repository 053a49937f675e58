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
        var spec = MainSceneTests.Seed.Spec("Toolbar Room " + Guid.NewGuid().ToString("N").Substring(0, 6), withPlacedDrawing: true);
        Shell.Open(spec);
        Assert.Single(SpecSceneManager.Instance.drawingsInScene);
        return spec;
    }

    static JsonNode StoredConfig(MainSceneTests.Seed.Made spec) => Shell.Server.Specs[long.Parse(spec.Id)].Config["config"];

    [Fact]
    public void SaveAsksFirstThenStoresTheRoomAsItIsNow()
    {
        var spec = OpenSpec();
        Shell.Run("call MainScreenController.OnEraseButtonPressed", "wait");

        // Closing the question stores nothing, and the next save asks again.
        Shell.Run("call MainScreenController.OnSaveSpecRemotelyButtonPressed", "wait");
        Assert.True(UIManager.Instance.warningPopUp.gameObject.activeSelf);
        Shell.Run("call UIWarningWindow.OnCancelButtonClicked", "wait");
        Assert.Single(StoredConfig(spec)["drawingsInstances"].AsArray());

        Shell.Run("call MainScreenController.OnSaveSpecRemotelyButtonPressed", "call UIWarningWindow.OnContinueButtonClicked", "wait");
        Assert.Empty(StoredConfig(spec)["drawingsInstances"].AsArray());
        Assert.Equal("1001", StoredConfig(spec)["modifiedBy"].ToString());
        Assert.False(UIManager.Instance.warningPopUp.gameObject.activeSelf);
    }

    [Fact]
    public void SaveAndQuitStoresTheRoomThenEnds()
    {
        var spec = OpenSpec();
        Shell.Run("call MainScreenController.OnEraseButtonPressed", "call MainScreenController.OnSaveAndExitButtonPressed", "wait");

        Assert.True(Host.Ended);
        Assert.Empty(StoredConfig(spec)["drawingsInstances"].AsArray());
    }

    [Fact]
    public void EraseAllRemovesEveryDrawingThenUndoAndRedoFollow()
    {
        OpenSpec();
        Shell.Run("call MainScreenController.OnEraseButtonPressed", "wait");
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);

        Shell.Run("call MainScreenController.OnUndoButtonPressed", "wait");
        var back = Assert.Single(SpecSceneManager.Instance.drawingsInScene);
        Assert.Equal(new Vector3(0, 0, 1.4f), back.transform.position);
        Shell.Run("call MainScreenController.OnRedoButtonPressed", "wait");
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
    }

    [Fact]
    public void InTheRoomEditorUndoAndRedoTakeTheRoomsOwnHistory()
    {
        OpenSpec();
        Shell.Run("call MainScreenController.OnEraseButtonPressed", "call UIViews.SetOrthoView", "wait");
        Assert.True(Shell.WaitFor("RoomEdit2D"));
        int corners = RoomManager.Instance.currentRoomDefinition.wallProperties.Count;
        Shell.Run("set UIDeletePoint.id 1", "call UIDeletePoint.RemoveWallPoint", "wait");
        Assert.Equal(corners - 1, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);

        Shell.Run("call MainScreenController.OnUndoButtonPressed", "wait");
        Assert.Equal(corners, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        Shell.Run("call MainScreenController.OnRedoButtonPressed", "wait");
        Assert.Equal(corners - 1, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);
    }

    [Fact]
    public void SyncTakesTheConfigSavedElsewhereIntoTheRoom()
    {
        var spec = OpenSpec();
        var config = StoredConfig(spec).DeepClone();
        config["drawingsInstances"][0]["drawingPosition"]["x"] = 1.0;
        config["modifiedDate"] = DateTime.Now.AddMinutes(1).ToString();
        Shell.Api(HttpMethod.Patch, "/spec/" + spec.Id + "/dorratecConfig", new JsonObject { ["config"] = config });

        Shell.Run("call UIManager.CheckForSyncUpdates", "wait");
        Assert.True(UIManager.Instance.syncPanel.activeSelf);
        Shell.Run("call MainScreenController.OnSyncSpecDORRATECConfigButtonPressed", "wait");

        Assert.Equal(new Vector3(1, 0, 1.4f), Assert.Single(SpecSceneManager.Instance.drawingsInScene).transform.position);
        Assert.Equal((false, false), (UIManager.Instance.syncPanel.activeSelf, UIManager.Instance.syncLoadingPanel.activeSelf));
    }

    [Fact]
    public void DashboardGoesBackToTheSpecListAndEmptiesTheRoom()
    {
        var spec = OpenSpec();
        Shell.Run("call MainScreenController.OnDashboardButtonPressed", "wait");

        Assert.True(Shell.WaitFor("SpecSelection"));
        Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        Assert.True(UIManager.Instance.uiSpecSelectionManager.gameObject.activeSelf);
        Assert.Single(StoredConfig(spec)["drawingsInstances"].AsArray());
    }

    [Fact]
    public void TheLeftMenuSlidesAwayAndBackWithItsArrow()
    {
        OpenSpec();
        var toolbar = Shell.Find<MainScreenController>();
        var arrow = toolbar.buttonShowHideMenu;
        Shell.Run("call UISpecProductController.SpecProductSelected", "wait");

        Shell.Run("call MainScreenController.OnShowHideLeftMenuButtonPressed");
        Assert.False(arrow.GetComponent<UnityEngine.UI.Button>().interactable);
        Shell.Run("wait");
        Assert.Equal((-200f, true), (toolbar.leftMenu.anchoredPosition.x, arrow.GetComponent<UnityEngine.UI.Button>().interactable));
        Assert.Same(arrow.rightArrow, arrow.arrowIcon.sprite);
        Assert.Equal(0, UIManager.Instance.uiSpecProductDetailManager.canvasGroup.alpha);

        Shell.Run("call MainScreenController.OnShowHideLeftMenuButtonPressed", "wait");
        Assert.Equal(200f, toolbar.leftMenu.anchoredPosition.x);
        Assert.Same(arrow.leftArrow, arrow.arrowIcon.sprite);
    }
}
