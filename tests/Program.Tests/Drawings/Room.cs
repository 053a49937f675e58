using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using DORRATEC;
using StandinServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The drawing jobs' start: specs of the seeded account made through the server's API (drawings
/// of catalogue products, instances placed in the spec's scene config), then the application
/// started as `start` does (TestHost), logged in and the spec opened from its row of the spec list
/// into the room; what the room and the server hold then.
/// </summary>
static class Room
{
    public record Spec(string Id, string[] DrawingIds);

    public static Spec Seed(long[][] drawings, params (int drawing, Vector3 position)[] placed) =>
        Seed(drawings.Select(d => d.Select(TestHost.Product).ToArray()).ToArray(), placed);

    /// <summary>
    /// A spec with a drawing per product list (named "Drawing 1", ...); placed: instances 1, 2, ...
    /// in the room, facing the room's inside from the sink wall (+z), at the standard height.
    /// </summary>
    public static Spec Seed(JsonNode[][] drawings, params (int drawing, Vector3 position)[] placed)
    {
        string id = TestHost.NewSpec(TestHost.Unique("Drawings"));
        var ids = new List<string>();
        foreach (var products in drawings) ids.Add(TestHost.NewDrawing(id, "Drawing " + (ids.Count + 1), products));
        if (placed.Length > 0)
        {
            var scene = TestHost.Scene(id, TestHost.RectangularRoom());
            scene.drawingsInstances = placed.Select((p, i) => TestHost.Placed(ids[p.drawing], (i + 1).ToString(), p.position)).ToArray();
            TestHost.SaveScene(scene);
        }
        return new Spec(id, ids.ToArray());
    }

    /// <summary>The drawing deleted from the spec on the server, as from another session.</summary>
    public static void Delete(Spec spec, string drawingId) => TestHost.Api(HttpMethod.Delete, "/spec/" + spec.Id + "/drawing/" + drawingId, null);

    /// <summary>A product model bundle of the test's own on the server; the product JSON pointing at it.</summary>
    public static JsonNode WithBundle(JsonNode product, string bundleJson)
    {
        string fileId = "test-bundle-" + Guid.NewGuid().ToString("N")[..8];
        TestHost.Server.Files[fileId] = new StoredFile { Id = fileId, MediaType = "application/octet-stream", FileName = fileId + ".bundle", Bytes = Encoding.UTF8.GetBytes(bundleJson), Uploaded = "2024-06-01 10:00:00" };
        product["file"]["unity"]["windows"] = new JsonObject { ["assetBundle"] = fileId, ["assetBundleVersion"] = Guid.NewGuid().ToString("N") };
        return product;
    }

    /// <summary>Starts the application (beforeLogin: then runs that), logs in and opens the spec from its row of the list; what was printed.</summary>
    public static string Open(Spec spec, Action beforeLogin = null)
    {
        var output = new StringBuilder(TestHost.StartMain());
        beforeLogin?.Invoke();
        output.Append(TestHost.LogIn());
        output.Append(TestHost.OpenSpec(spec.Id));
        return output.ToString();
    }

    public static SpecSceneManager Scene => SpecSceneManager.Instance;

    public static DrawingObject Placed(string drawingId, string instanceId) => Scene.GetDrawingInstance(drawingId, instanceId);

    /// <summary>The spec's scene file ({specId}_scene.json under the cached specs).</summary>
    public static SpecSceneModel SavedScene(string specId) =>
        JsonUtility.FromJson<SpecSceneModel>(File.ReadAllText(Path.Combine(AssetPathCommon.GetSpecCachePath(), specId + "_scene.json")));

    /// <summary>The spec's scene config as the server stores it.</summary>
    public static JsonNode StoredConfig(string specId) => TestHost.Server.Specs[long.Parse(specId)].Config?["config"];

    /// <summary>The spec's drawing as the server stores it.</summary>
    public static JsonNode StoredDrawing(string specId, string drawingId) =>
        TestHost.Server.Specs[long.Parse(specId)].Data["drawings"].AsArray().First(d => (string)d["id"] == drawingId);

    /// <summary>Ctrl with a key, as the user presses them.</summary>
    public static string Control(string key)
    {
        InputSimulation.SetKey(KeyCode.LeftControl, true);
        string output = TestHost.Run("key " + key, "wait");
        InputSimulation.SetKey(KeyCode.LeftControl, false);
        return output + TestHost.Run("wait");
    }
}

/// <summary>The pointer over the room: where a world point shows on the screen, clicks and drags there.</summary>
static class Pointer
{
    public static string At(Vector3 world)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        return FormattableString.Invariant($"{p.x} {p.y}");
    }

    /// <summary>The pointer moved over the world point, for a frame.</summary>
    public static string Move(Vector3 world) => TestHost.Run("mouse " + At(world), "mouse " + At(world));

    /// <summary>A click there (press, release in the next frame).</summary>
    public static string Click(Vector3 world, int button = 0) => TestHost.Run("mouse " + At(world), "mouse " + At(world) + " " + button, "mouse " + At(world), "wait");

    /// <summary>Press on one point, move to the other with the button held, release there.</summary>
    public static string Drag(Vector3 from, Vector3 to)
    {
        string output = TestHost.Run("mouse " + At(from));
        InputSimulation.MouseButton(0, true);
        output += TestHost.Run("mouse " + At(from), "mouse " + At(to), "mouse " + At(to));
        InputSimulation.MouseButton(0, false);
        return output + TestHost.Run("mouse " + At(to), "wait");
    }

    /// <summary>The centre of a placed drawing's main product, where the user points at it.</summary>
    public static Vector3 On(DrawingObject drawing) => drawing.mainProduct.colliders[0].bounds.center;
}
