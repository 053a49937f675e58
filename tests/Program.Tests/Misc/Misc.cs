using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The misc jobs' start: the application as `start` runs it (the main scene through the host
/// loop), logged in with the seeded account, and a spec of it (made through the server's API as the
/// web portal would, one drawing placed in its room) opened from the spec list.
/// </summary>
static class Misc
{
    /// <summary>Starts the application; the login screen shows.</summary>
    public static void Start()
    {
        _ = TestHost.Server;
        EngineHost.Reset();
        InputSimulation.Reset();
        Host.Load("MainScene");
        Assert.True(WaitFor("Login"), "no Login state");
    }

    /// <summary>Starts the application and logs in: the spec list shows.</summary>
    public static void LogIn()
    {
        Start();
        Run("set UILoginManager.usernameField " + TestHost.User,
            "set UILoginManager.passwordField " + TestHost.Password,
            "call UILoginManager.OnLoginButton");
        Assert.True(WaitFor("SpecSelection"), "no SpecSelection state");
        Run("wait");
    }

    /// <summary>Logs in and opens a new spec with a lavatory drawing placed on its back wall: the room shows.</summary>
    public static string OpenRoom()
    {
        string id = SeedSpec();
        LogIn();
        Run("call UISpecSelectionManager.SelectSpec " + id + " Room");
        Assert.True(WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        Run("wait");
        return id;
    }

    public static string Run(params string[] lines) => TestHost.Run(lines);

    /// <summary>Clicks the scene's button of that name (the scene names a button after its handler), then a frame.</summary>
    public static void Click(string button)
    {
        Array.Find(Resources.FindObjectsOfTypeAll<UnityEngine.UI.Button>(), b => b.name == button).onClick.Invoke();
        EngineHost.Frame();
    }

    public static T Find<T>() where T : Object =>
        Object.FindObjectOfType<T>() ?? (T)Array.Find(Resources.FindObjectsOfTypeAll<Object>(), o => o is T);

    /// <summary>Frames (a second of game time at a time) until the state machine is in the state.</summary>
    public static bool WaitFor(string state)
    {
        for (int i = 0; i < 30; i++)
        {
            if (Run("call StateManager.isCurrentState " + state) == "True\n") return true;
            Run("wait 1");
        }
        return false;
    }

    /// <summary>The analytics events the server recorded after the first `from`, of that type (a copy: the server may be adding more).</summary>
    public static List<JsonNode> Events(int from, string type) =>
        TestHost.Server.AnalyticsEvents.ToArray().Skip(from).Where(e => (string)e["event_type"] == type).ToList();

    static string token;

    // A spec with a drawing of the seeded lavatory placed in the 4 m by 3 m room.
    static string SeedSpec()
    {
        string id = Send(HttpMethod.Post, "/spec", new JsonObject { ["name"] = "Misc " + Guid.NewGuid().ToString("N")[..6] })["spec"]["spec"][0]["id"].ToString();
        string drawingId = (string)Send(HttpMethod.Post, "/spec/" + id + "/drawing", null)["spec"]["drawing"][0]["id"];
        var lavatory = TestHost.Server.Products.First(p => (long)p["id"] == 41001).DeepClone();
        Send(HttpMethod.Patch, "/spec/" + id + "/drawing/" + drawingId, new JsonObject { ["name"] = "Sink wall", ["products"] = new JsonArray(lavatory) });
        var walls = new List<WallProperties>();
        foreach (var point in new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) })
            walls.Add(new WallProperties(point, new List<float>(), new List<Color>(), new List<MaterialTileObject>(), new List<int>(), false, false,
                new List<GameObject>(), new List<string>(), new List<Vector3>()));
        var room = new RoomDefinitionJson(new RoomDefinition("Rectangular Room", walls, "1", Color.white, null, -1, null, 0,
            0.15f, 2.75f, 0.1f, new List<RoomDefinition.CustomLight>()));
        var scene = new SpecSceneModel(id) { modifiedBy = 1001, currentRoomDefinition = room };
        scene.roomTemplate.roomTitle = room.roomName;
        scene.roomTemplate.currentRoomId = room.roomId;
        scene.roomTemplate.lastRoomId = 1;
        scene.roomTemplate.roomDefinition = new[] { room };
        scene.drawingsInstances = new[]
        {
            new SpecSceneModel.DrawingInstanceModel
            {
                drawingId = drawingId, drawingInstanceId = "1", drawingPosition = new Vector3(0, 0.86f, 1.4f), drawingRotation = new Vector3(0, 180, 0),
                mainProductOffsetHeight = new OffsetHeight(34f, OffsetHeight.HeightName.Standard, "34"),
                mainProductOffsetHeightName = OffsetHeight.HeightName.Standard,
            },
        };
        Send(HttpMethod.Patch, "/spec/" + id + "/dorratecConfig", new JsonObject { ["config"] = JsonNode.Parse(JsonUtility.ToJson(scene)) });
        return id;
    }

    static JsonNode Send(HttpMethod method, string path, JsonNode body)
    {
        _ = TestHost.Server;
        using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("STANDIN_REDIRECT")) };
        if (token == null)
            token = (string)Request(http, HttpMethod.Post, "/login", new JsonObject { ["username"] = TestHost.User, ["password"] = TestHost.Password })["auth"]["token"];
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
