using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// The misc jobs' start: the application as `start` runs it (TestHost), logged in with the seeded
/// account, and a spec of it (made through the server's API as the web portal would, one drawing
/// placed in its room) opened from the spec list; the scene's buttons, the analytics recorded.
/// </summary>
static class Misc
{
    /// <summary>Logs in and opens a new spec with a lavatory drawing placed on its back wall: the room shows. The spec's id.</summary>
    public static string OpenRoom()
    {
        string id = SeedSpec();
        TestHost.Open(id);
        return id;
    }

    /// <summary>As at a first start: the tutorial's setting on, the tutorial opens as the room is entered.</summary>
    public static void TutorialOn()
    {
        PlayerPrefs.DeleteKey("TUTORIAL_ON");
        UISettingsManager.isTutorialStartupOn = true;
    }

    /// <summary>The analytics events the server recorded after the first `from`, of that type (a copy: the server may be adding more).</summary>
    public static List<JsonNode> Events(int from, string type) =>
        TestHost.Server.AnalyticsEvents.ToArray().Skip(from).Where(e => (string)e["event_type"] == type).ToList();

    // A spec with a drawing of the seeded lavatory placed in the 4 m by 3 m room.
    static string SeedSpec()
    {
        string id = TestHost.NewSpec(TestHost.Unique("Misc"));
        string drawingId = TestHost.NewDrawing(id, "Sink wall", 41001);
        var scene = TestHost.Scene(id, TestHost.RectangularRoom());
        scene.drawingsInstances = new[] { TestHost.Placed(drawingId, "1", new Vector3(0, 0.86f, 1.4f)) };
        TestHost.SaveScene(scene);
        return id;
    }
}
