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
/// started as `start` does, logged in and the spec opened from the spec list into the room.
/// </summary>
static class Room
{
    public record Spec(string Id, string[] DrawingIds);

    /// <summary>A catalogue product as the server lists it.</summary>
    public static JsonNode Product(long id) => TestHost.Server.Products.First(p => (long)p["id"] == id).DeepClone();

    public static Spec Seed(long[][] drawings, params (int drawing, Vector3 position)[] placed) =>
        Seed(drawings.Select(d => d.Select(Product).ToArray()).ToArray(), placed);

    /// <summary>
    /// A spec with a drawing per product list (named "Drawing 1", ...); placed: instances 1, 2, ...
    /// in the room, facing the room's inside from the sink wall (+z), at the standard height.
    /// </summary>
    public static Spec Seed(JsonNode[][] drawings, params (int drawing, Vector3 position)[] placed)
    {
        _ = TestHost.Server;
        string id = Send(HttpMethod.Post, "/spec", new JsonObject { ["name"] = "Drawings " + Guid.NewGuid().ToString("N")[..6] })["spec"]["spec"][0]["id"].ToString();
        var ids = new List<string>();
        foreach (var products in drawings)
        {
            string drawingId = (string)Send(HttpMethod.Post, "/spec/" + id + "/drawing", null)["spec"]["drawing"][0]["id"];
            Send(HttpMethod.Patch, "/spec/" + id + "/drawing/" + drawingId, new JsonObject { ["name"] = "Drawing " + (ids.Count + 1), ["products"] = new JsonArray(products) });
            ids.Add(drawingId);
        }
        if (placed.Length > 0)
        {
            var scene = new SpecSceneModel(id) { modifiedBy = 1001, currentRoomDefinition = new RoomDefinitionJson(DefaultRoom()) };
            scene.roomTemplate.roomTitle = scene.currentRoomDefinition.roomName;
            scene.roomTemplate.currentRoomId = scene.currentRoomDefinition.roomId;
            scene.roomTemplate.lastRoomId = 1;
            scene.roomTemplate.roomDefinition = new[] { scene.currentRoomDefinition };
            scene.drawingsInstances = placed.Select((p, i) => new SpecSceneModel.DrawingInstanceModel
            {
                drawingId = ids[p.drawing], drawingInstanceId = (i + 1).ToString(), drawingPosition = p.position, drawingRotation = new Vector3(0, 180, 0),
                mainProductOffsetHeight = new OffsetHeight(34f, OffsetHeight.HeightName.Standard, "34"),
                mainProductOffsetHeightName = OffsetHeight.HeightName.Standard,
            }).ToArray();
            Send(HttpMethod.Patch, "/spec/" + id + "/dorratecConfig", new JsonObject { ["config"] = JsonNode.Parse(JsonUtility.ToJson(scene)) });
        }
        return new Spec(id, ids.ToArray());
    }

    /// <summary>The drawing deleted from the spec on the server, as from another session.</summary>
    public static void Delete(Spec spec, string drawingId) => Send(HttpMethod.Delete, "/spec/" + spec.Id + "/drawing/" + drawingId, null);

    /// <summary>A product model bundle of the test's own on the server; the product JSON pointing at it.</summary>
    public static JsonNode WithBundle(JsonNode product, string bundleJson)
    {
        string fileId = "test-bundle-" + Guid.NewGuid().ToString("N")[..8];
        TestHost.Server.Files[fileId] = new StoredFile { Id = fileId, MediaType = "application/octet-stream", FileName = fileId + ".bundle", Bytes = Encoding.UTF8.GetBytes(bundleJson), Uploaded = "2024-06-01 10:00:00" };
        product["file"]["unity"]["windows"] = new JsonObject { ["assetBundle"] = fileId, ["assetBundleVersion"] = Guid.NewGuid().ToString("N") };
        return product;
    }

    // The scene's default room: 4 m by 3 m.
    static RoomDefinition DefaultRoom()
    {
        var walls = new List<WallProperties>();
        foreach (var point in new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) })
            walls.Add(new WallProperties(point, new List<float>(), new List<Color>(), new List<MaterialTileObject>(), new List<int>(), false, false,
                new List<GameObject>(), new List<string>(), new List<Vector3>()));
        return new RoomDefinition("Rectangular Room", walls, "1", Color.white, null, -1, null, 0, 0.15f, 2.75f, 0.1f, new List<RoomDefinition.CustomLight>());
    }

    /// <summary>Starts the application, logs in and opens the spec from the list; what was printed.</summary>
    public static string Open(Spec spec, Action beforeLogin = null)
    {
        _ = TestHost.Server;
        EngineHost.Reset();
        InputSimulation.Reset();
        var output = new StringBuilder(Host.Load("MainScene"));
        Assert.True(WaitFor("Login"), "no Login state");
        beforeLogin?.Invoke();
        output.Append(TestHost.Run(
            "set UILoginManager.usernameField " + TestHost.User,
            "set UILoginManager.passwordField " + TestHost.Password,
            "call UILoginManager.OnLoginButton"));
        Assert.True(WaitFor("SpecSelection"), "no SpecSelection state");
        output.Append(TestHost.Run("wait"));
        UnityEngine.Object.FindObjectsOfType<UISpecSelection>().First(row => row.specId == spec.Id).OnSelected();
        Assert.True(WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        output.Append(TestHost.Run("wait"));
        return output.ToString();
    }

    // Frames (a second of game time at a time) until the state machine is in the state.
    public static bool WaitFor(string state)
    {
        for (int i = 0; i < 30; i++)
        {
            if (TestHost.Run("call StateManager.isCurrentState " + state) == "True\n") return true;
            TestHost.Run("wait 1");
        }
        return false;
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

    static string token;

    static JsonNode Send(HttpMethod method, string path, JsonNode body)
    {
        using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("STANDIN_REDIRECT")) };
        token ??= (string)Request(http, HttpMethod.Post, "/login", new JsonObject { ["username"] = TestHost.User, ["password"] = TestHost.Password })["auth"]["token"];
        return Request(http, method, path, body);
    }

    static JsonNode Request(HttpClient http, HttpMethod method, string path, JsonNode body)
    {
        var request = new HttpRequestMessage(method, path);
        request.Headers.Add("X-ATS-APP-ID", "standin-desktop-app");
        if (token != null) request.Headers.Add("X-ATS-TOKEN", token);
        if (body != null) request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
        using var response = http.Send(request);
        string text = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.IsSuccessStatusCode, path + ": " + text);
        return JsonNode.Parse(text)["payload"];
    }
}

/// <summary>The pointer over the room: where a world point shows on the screen, clicks and drags there.</summary>
static class Pointer
{
    /// <summary>The user turns the camera to look at the sink wall (+z) from inside the room, at eye height.</summary>
    public static void LookAtSinkWall()
    {
        var camera = Camera.main.transform;
        camera.parent.position = new Vector3(0, 0.9f, 0);
        camera.parent.eulerAngles = Vector3.zero;
        camera.localPosition = new Vector3(0, 0, -1);
        camera.localEulerAngles = Vector3.zero;
        TestHost.Run("wait");
    }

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
