using System;
using System.Linq;
using DORRATEC;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The application shell's screens and services beside the room: the loading screen, the
/// white-label theme and the tab panels it colours, the UI hub's panels, the scene's mouse input.
/// </summary>
public class ShellUiJobTests
{
    [Fact]
    public void TheLoadingScreenSpinsWithItsHintWhileASpecLoadsThenGivesWayToTheRoom()
    {
        var spec = MainSceneTests.Seed.Spec("Loading Room " + Guid.NewGuid().ToString("N").Substring(0, 6), withPlacedDrawing: true);
        Shell.Start();
        Shell.LogIn();
        Assert.True(Shell.WaitFor("SpecSelection"));
        var loading = UIManager.Instance.loadingScreenController;
        var throbber = (RectTransform)typeof(LoadingScreenController).GetField("throbberTransform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(loading);

        Shell.Run("call UISpecSelectionManager.SelectSpec " + spec.Id + " \"" + spec.Name + "\"");
        for (int i = 0; i < 60 && !loading.gameObject.activeSelf; i++) EngineHost.Frame();
        Assert.True(loading.gameObject.activeSelf, "no loading screen");
        Assert.False(UIManager.Instance.mainUIInterface.activeSelf);
        Assert.False(Shell.Find<EventManager>().enabled);
        var angle = throbber.localEulerAngles;
        EngineHost.Frame();
        Assert.NotEqual(angle, throbber.localEulerAngles);
        Assert.Equal("Loading...", loading.GetComponentsInChildren<TMP_Text>(true).Single().text);

        Assert.True(Shell.WaitFor("RoomEdit3D"));
        Assert.False(loading.gameObject.activeSelf);
        Assert.True(UIManager.Instance.mainUIInterface.activeSelf);
        Assert.True(Shell.Find<EventManager>().enabled);
    }
}
