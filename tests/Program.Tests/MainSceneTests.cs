using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The application's start (`start` with no argument, and with a launch link) through the main
/// scene builder and the host loop, against the server stand-in.
/// </summary>
public class MainSceneTests
{
    [Fact]
    public void StartWithoutArgumentsReachesTheLoginScreen()
    {
        TestHost.StartMain();

        Assert.True(TestHost.WaitFor("Login"), "no Login state");
        Assert.Equal("True\n", TestHost.Run("get UILoginManager.loginPanel.activeSelf"));
        Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<UILoginManager>().GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void LoginWithTheSeededAccountShowsItsSpecs()
    {
        var spec = Seed.Spec(TestHost.Unique("Lobby Washroom"));
        TestHost.StartMain();

        TestHost.LogIn();

        Assert.True(TestHost.WaitFor("SpecSelection"), "no SpecSelection state");
        Assert.Equal("True\n", TestHost.Run("get UISpecSelectionManager.gameObject.activeSelf"));
        var shown = UnityEngine.Object.FindObjectsOfType<UISpecSelection>().Select(row => (row.specIdText.text, row.specName.text)).ToList();
        Assert.Contains((spec.Id, spec.Name), shown);
        Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<UILoginManager>().GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void LaunchLinkLoadsTheSpecIntoTheRoom()
    {
        var spec = Seed.Spec("Staff Washroom", withPlacedDrawing: true);
        string link = "visualspecbuilder://load?specId=" + spec.Id + "&token=" + spec.Token;

        string output = TestHost.Launch(link, "wait", "wait", "call StateManager.isCurrentState RoomEdit3D", "get SpecSceneManager.drawingsInScene.0.drawing.id");

        Assert.Contains("Spec name: Staff Washroom", output);
        Assert.Contains("Built Drawing! Drawing_[Sink wall]_" + spec.DrawingId + "_1", output);
        Assert.Contains("STATE ENTER: <color=#1874cd>RoomEdit3D</color>", output);
        Assert.Contains("\nTrue\n" + spec.DrawingId + "\n", output);
    }

    /// <summary>Specs of the seeded account, made through the server's API as the web portal would.</summary>
    internal static class Seed
    {
        public record Made(string Id, string Name, string DrawingId, string Token);

        /// <summary>A spec with the drawing "Sink wall" (the seeded lavatory); placed: in the middle of the 4 m by 3 m room's sink wall.</summary>
        public static Made Spec(string name, bool withPlacedDrawing = false)
        {
            string id = TestHost.NewSpec(name);
            string drawingId = TestHost.NewDrawing(id, "Sink wall", 41001);
            if (withPlacedDrawing)
            {
                var scene = TestHost.Scene(id, TestHost.RectangularRoom());
                scene.drawingsInstances = new[] { TestHost.Placed(drawingId, "1", new Vector3(0, 0, 1.4f)) };
                TestHost.SaveScene(scene);
            }
            return new Made(id, name, drawingId, TestHost.Token());
        }
    }
}
