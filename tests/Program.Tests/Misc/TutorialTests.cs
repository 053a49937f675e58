using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial overlay: the settings' start button shows it; each step (a state of its animator)
/// moves the shared pointer, card and further-info panel under the anchors listing it, lights the
/// shadows listing it, tells its hooks and records it in analytics; stop hides it and returns to the room.
/// Entering the room starts it once a session while the settings' startup toggle is on.
/// </summary>
public class TutorialTests
{
    [Fact]
    public void StepsMoveTheOverlaysOntoTheirAnchorsAndStopReturnsToTheRoom()
    {
        Misc.OpenRoom();
        var tutorial = TestHost.Find<TutorialManager>();
        var toolbar = GameObject.Find("PNL_Main").transform;
        var shadow = TestHost.Find<TutorialShadow>().GetComponent<UnityEngine.UI.Image>();
        int events = TestHost.Server.AnalyticsEvents.Count;
        // Started from the settings menu, which its steps close.
        var settingsMenu = TestHost.Find<UISettingsManager>().transform.parent.gameObject;
        settingsMenu.SetActive(true);

        TestHost.Run("call UISettingsManager.OnStartTutorialButton", "wait");
        Assert.Equal((1f, true), (tutorial.TutorialCanvas.alpha, tutorial.StartWindow.activeSelf));

        TestHost.Run("call TutorialManager.NextStep", "wait");
        Assert.False(tutorial.StartWindow.activeSelf);
        Assert.Equal((toolbar, toolbar), (tutorial.pointer.parent, tutorial.card.parent));
        Assert.Equal(("Step Number1", "Tutorial step 1"), (tutorial.cardStep.text, tutorial.cardText.text));
        Assert.True(shadow.enabled);
        Assert.False(settingsMenu.activeSelf);

        TestHost.Run("call TutorialManager.NextStep", "wait");
        Assert.Equal("Tutorial step 2", tutorial.cardText.text);
        // Step 2 brings the catalogue forward and searches it for the starting product's number.
        var catalogue = UIManager.Instance.uiProductCatalogManager;
        Assert.Equal(catalogue.transform.parent.childCount - 1, catalogue.transform.GetSiblingIndex());
        Assert.Equal(("AR-100-W", UIProductSearch.SearchType.Product), (catalogue.ProductSearch.LastSearchQuery, catalogue.ProductSearch.LastSearchType));
        Assert.Equal((toolbar, true), (tutorial.furtherInfo.parent, tutorial.furtherInfo.gameObject.activeSelf));
        Assert.False(shadow.enabled);

        TestHost.Run("call TutorialManager.BackStep", "wait");
        Assert.Equal("Tutorial step 1", tutorial.cardText.text);

        TestHost.Run("call TutorialManager.StopTutorial", "wait");
        Assert.Equal(0f, tutorial.TutorialCanvas.alpha);
        Assert.Equal((tutorial.transform, tutorial.transform), (tutorial.pointer.parent, tutorial.card.parent));
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit3D"));
        Assert.Equal(new long[] { 1, 2, 1, -1 }, Misc.Events(events, "Tutorial_Step").Select(e => (long)e["event_properties"]["Step"]));
    }

    [Fact]
    public void ItsScriptedStepsBuildAndSaveADrawingOfTheStartingAndFinishingProducts()
    {
        string spec = Misc.OpenRoom();
        TestHost.Run("call UISettingsManager.OnStartTutorialButton", "wait");

        TestHost.Run("call TutorialManager.NextStep", "wait", "call TutorialManager.NextStep", "wait", "call TutorialManager.NextStep", "wait");
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState DrawingEditor"));
        Assert.Equal("AR-100-W", Assert.Single(DrawingEditorManager.Instance.CurrentDrawing.drawing.products).productNumber);

        TestHost.Run("call TutorialManager.NextStep", "wait");
        Assert.Equal(new[] { "AR-100-W", "FL-200-DC" }, DrawingEditorManager.Instance.CurrentDrawing.drawing.products.Select(p => p.productNumber));

        TestHost.Run("call TutorialManager.NextStep", "wait");
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit3D"));
        var drawings = TestHost.Server.Specs[long.Parse(spec)].Data["drawings"].AsArray();
        Assert.Contains(drawings, d => string.Join(",", d["products"].AsArray().Select(p => (string)p["productNumber"])) == "AR-100-W,FL-200-DC");
    }

    [Fact]
    public void EnteringTheRoomStartsItOnceASessionWhileTheStartupSettingIsOn()
    {
        try
        {
            // A first start: the setting is on, the first room entry opens the tutorial's start window.
            PlayerPrefs.DeleteKey("TUTORIAL_ON");
            UISettingsManager.isTutorialStartupOn = true;
            Misc.OpenRoom();
            var tutorial = TestHost.Find<TutorialManager>();
            Assert.Equal((1f, true, true), (tutorial.TutorialCanvas.alpha, tutorial.StartWindow.activeSelf, tutorial.SettingsPrompt.activeSelf));

            // Stopped, it stays closed as the room is entered again.
            TestHost.Run("call TutorialManager.StopTutorial", "wait", "call StateManager.EnterStateTrigger RoomEdit2D", "wait",
                "call StateManager.EnterStateTrigger RoomEdit3D", "wait");
            Assert.True(TestHost.WaitFor("RoomEdit3D"));
            Assert.Equal(0f, tutorial.TutorialCanvas.alpha);

            // Turned off in the settings menu, the next start's room opens without it.
            TestHost.Find<UISettingsManager>().transform.parent.gameObject.SetActive(true);
            TestHost.Run("set UISettingsManager.tutorialShowToggle false");
            Misc.OpenRoom();
            tutorial = TestHost.Find<TutorialManager>();
            Assert.Equal((0f, false), (tutorial.TutorialCanvas.alpha, tutorial.SettingsPrompt.activeSelf));
        }
        finally
        {
            PlayerPrefs.DeleteKey("TUTORIAL_ON");
            UISettingsManager.isTutorialStartupOn = true;
        }
    }
}
