using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial overlay: entering the room opens its start window once a session while the
/// settings' startup toggle is on; the start window's and the card's buttons step it on, back and
/// close it; each step (a state of its animator) moves the shared pointer, card and further-info
/// panel under the anchors listing it, lights the shadows listing it, tells its hooks and records
/// it in analytics; after the last step the end window closes it, back in the room.
/// </summary>
public class TutorialTests
{
    [Fact]
    public void ItsButtonsStepItOnAndBackAndCloseIt()
    {
        Misc.TutorialOn();
        Misc.OpenRoom();
        var tutorial = TestHost.Find<TutorialManager>();
        var toolbar = GameObject.Find("PNL_Main").transform;
        var shadow = TestHost.Find<TutorialShadow>().GetComponent<UnityEngine.UI.Image>();
        int events = TestHost.Server.AnalyticsEvents.Count;
        Assert.Equal((1f, true), (tutorial.TutorialCanvas.alpha, tutorial.StartWindow.activeSelf));

        TestHost.Press(tutorial.StartWindow.transform, "NextStep");
        TestHost.Run("wait");
        Assert.False(tutorial.StartWindow.activeSelf);
        Assert.Equal((toolbar, toolbar), (tutorial.pointer.parent, tutorial.card.parent));
        Assert.Equal(("Step Number1", "Tutorial step 1"), (tutorial.cardStep.text, tutorial.cardText.text));
        Assert.True(shadow.enabled);

        TestHost.Run("press NextStep", "wait");
        Assert.Equal("Tutorial step 2", tutorial.cardText.text);
        // Step 2 brings the catalogue forward and searches it for the starting product's number.
        var catalogue = UIManager.Instance.uiProductCatalogManager;
        Assert.Equal(catalogue.transform.parent.childCount - 1, catalogue.transform.GetSiblingIndex());
        Assert.Equal(("AR-100-W", UIProductSearch.SearchType.Product), (catalogue.ProductSearch.LastSearchQuery, catalogue.ProductSearch.LastSearchType));
        Assert.Equal((toolbar, true), (tutorial.furtherInfo.parent, tutorial.furtherInfo.gameObject.activeSelf));
        Assert.False(shadow.enabled);

        TestHost.Run("press BackStep", "wait");
        Assert.Equal("Tutorial step 1", tutorial.cardText.text);

        TestHost.Run("press StopTutorial", "wait");
        Assert.Equal(0f, tutorial.TutorialCanvas.alpha);
        Assert.Equal((tutorial.transform, tutorial.transform), (tutorial.pointer.parent, tutorial.card.parent));
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit3D"));
        // Closed, its card takes no press.
        Assert.Contains("NextStep is not interactable", TestHost.Run("press NextStep", "wait"));
        Assert.Equal(new long[] { 1, 2, 1, -1 }, Misc.Events(events, "Tutorial_Step").Select(e => (long)e["event_properties"]["Step"]));
    }

    [Fact]
    public void ItsScriptedStepsBuildAndSaveADrawingOfTheStartingAndFinishingProductsThenItEnds()
    {
        Misc.TutorialOn();
        string spec = Misc.OpenRoom();
        var tutorial = TestHost.Find<TutorialManager>();

        TestHost.Run("press NextStep", "wait", "press NextStep", "wait", "press NextStep", "wait");
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState DrawingEditor"));
        Assert.Equal("AR-100-W", Assert.Single(DrawingEditorManager.Instance.CurrentDrawing.drawing.products).productNumber);

        TestHost.Run("press NextStep", "wait");
        Assert.Equal(new[] { "AR-100-W", "FL-200-DC" }, DrawingEditorManager.Instance.CurrentDrawing.drawing.products.Select(p => p.productNumber));

        TestHost.Run("press NextStep", "wait");
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit3D"));
        var drawings = TestHost.Server.Specs[long.Parse(spec)].Data["drawings"].AsArray();
        Assert.Contains(drawings, d => string.Join(",", d["products"].AsArray().Select(p => (string)p["productNumber"])) == "AR-100-W,FL-200-DC");

        TestHost.Run("press NextStep", "wait");
        Assert.True(tutorial.EndWindow.activeSelf);
        TestHost.Press(tutorial.EndWindow.transform, "StopTutorial");
        TestHost.Run("wait");
        Assert.Equal(0f, tutorial.TutorialCanvas.alpha);
    }

    [Fact]
    public void EnteringTheRoomStartsItOnceASessionWhileTheStartupSettingIsOn()
    {
        try
        {
            // A first start: the setting is on, the first room entry opens the tutorial's start window.
            Misc.TutorialOn();
            Misc.OpenRoom();
            var tutorial = TestHost.Find<TutorialManager>();
            Assert.Equal((1f, true, true), (tutorial.TutorialCanvas.alpha, tutorial.StartWindow.activeSelf, tutorial.SettingsPrompt.activeSelf));

            // Closed from its start window, it stays closed as the room is entered again.
            TestHost.Press(tutorial.StartWindow.transform, "StopTutorial");
            TestHost.Run("wait", "press SetOrthoView", "wait", "press SetPerspView", "wait");
            Assert.True(TestHost.WaitFor("RoomEdit3D"));
            Assert.Equal(0f, tutorial.TutorialCanvas.alpha);

            // Turned off in the settings, the next start's room opens without it.
            TestHost.Run("set UISettingsManager.tutorialShowToggle false");
            Misc.OpenRoom();
            tutorial = TestHost.Find<TutorialManager>();
            Assert.Equal((0f, false), (tutorial.TutorialCanvas.alpha, tutorial.SettingsPrompt.activeSelf));
        }
        finally
        {
            Misc.TutorialOn();
        }
    }
}
