using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using DORRATEC;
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
        StartApplication();

        Assert.True(WaitFor("Login"), "no Login state");
        Assert.Equal("True\n", TestHost.Run("get UILoginManager.loginPanel.activeSelf"));
        Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<UILoginManager>().GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void LoginWithTheSeededAccountShowsItsSpecs()
    {
        var spec = Seed.Spec("Lobby Washroom " + Guid.NewGuid().ToString("N").Substring(0, 6));
        StartApplication();
        Assert.True(WaitFor("Login"), "no Login state");

        TestHost.Run(
            "set UILoginManager.usernameField " + TestHost.User,
            "set UILoginManager.passwordField " + TestHost.Password,
            "call UILoginManager.OnLoginButton");

        Assert.True(WaitFor("SpecSelection"), "no SpecSelection state");
        TestHost.Run("wait");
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

        string output = RunStart(link, "wait", "wait", "call StateManager.isCurrentState RoomEdit3D", "get SpecSceneManager.drawingsInScene.0.drawing.id", "quit");

        Assert.Contains("Spec name: Staff Washroom", output);
        Assert.Contains("Built Drawing! Drawing_[Sink wall]_" + spec.DrawingId + "_1", output);
        Assert.Contains("STATE ENTER: <color=#1874cd>RoomEdit3D</color>", output);
        Assert.Contains("\nTrue\n" + spec.DrawingId + "\n", output);
    }

    static void StartApplication()
    {
        _ = TestHost.Server;
        EngineHost.Reset();
        InputSimulation.Reset();
        Host.Load("MainScene");
    }

    // Frames (a second of game time at a time) until the state machine is in the state.
    static bool WaitFor(string state)
    {
        for (int i = 0; i < 30; i++)
        {
            if (TestHost.Run("call StateManager.isCurrentState " + state) == "True\n") return true;
            TestHost.Run("wait 1");
        }
        return false;
    }

    // The start program in a process of its own (only a real command line reaches the launch
    // link), with the commands on its standard input; what it printed.
    static string RunStart(string argument, params string[] commands)
    {
        _ = TestHost.Server;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(typeof(Host).Assembly.Location);
        start.ArgumentList.Add(argument);
        start.Environment["STANDIN_PERSISTENT_DATA"] = Path.Combine(Path.GetTempPath(), "program-tests-start-" + Guid.NewGuid().ToString("N"));
        using var process = Process.Start(start);
        process.StandardInput.Write(string.Join("\n", commands) + "\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000), "start did not end");
        return output;
    }

    /// <summary>Specs of the seeded account, made through the server's API as the web portal would.</summary>
    internal static class Seed
    {
        public record Made(string Id, string Name, string DrawingId, string Token);

        public static Made Spec(string name, bool withPlacedDrawing = false)
        {
            _ = TestHost.Server;
            using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("STANDIN_REDIRECT")) };
            string token = (string)Send(http, null, HttpMethod.Post, "/login", new JsonObject { ["username"] = TestHost.User, ["password"] = TestHost.Password })["auth"]["token"];
            string id = Send(http, token, HttpMethod.Post, "/spec", new JsonObject { ["name"] = name })["spec"]["spec"][0]["id"].ToString();
            string drawingId = (string)Send(http, token, HttpMethod.Post, "/spec/" + id + "/drawing", null)["spec"]["drawing"][0]["id"];
            var lavatory = TestHost.Server.Products.First(p => (long)p["id"] == 41001).DeepClone();
            Send(http, token, HttpMethod.Patch, "/spec/" + id + "/drawing/" + drawingId, new JsonObject { ["name"] = "Sink wall", ["products"] = new JsonArray(lavatory) });
            if (withPlacedDrawing)
                Send(http, token, HttpMethod.Patch, "/spec/" + id + "/dorratecConfig", new JsonObject { ["config"] = JsonNode.Parse(RoomWithDrawing(id, drawingId)) });
            return new Made(id, name, drawingId, token);
        }

        // The scene config as the application saves it: the 4 m by 3 m room, the drawing placed in it.
        static string RoomWithDrawing(string specId, string drawingId)
        {
            var walls = new List<WallProperties>();
            foreach (var point in new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) })
                walls.Add(new WallProperties(point, new List<float>(), new List<Color>(), new List<MaterialTileObject>(), new List<int>(), false, false,
                    new List<GameObject>(), new List<string>(), new List<Vector3>()));
            var room = new RoomDefinitionJson(new RoomDefinition("Rectangular Room", walls, "1", Color.white, null, -1, null, 0,
                0.15f, 2.75f, 0.1f, new List<RoomDefinition.CustomLight>()));
            var scene = new SpecSceneModel(specId) { modifiedBy = 1001, currentRoomDefinition = room };
            scene.roomTemplate.roomTitle = room.roomName;
            scene.roomTemplate.currentRoomId = room.roomId;
            scene.roomTemplate.lastRoomId = 1;
            scene.roomTemplate.roomDefinition = new[] { room };
            scene.drawingsInstances = new[]
            {
                new SpecSceneModel.DrawingInstanceModel
                {
                    drawingId = drawingId, drawingInstanceId = "1", drawingPosition = new Vector3(0, 0, 1.4f), drawingRotation = new Vector3(0, 180, 0),
                    mainProductOffsetHeight = new OffsetHeight(34f, OffsetHeight.HeightName.Standard, "34"),
                    mainProductOffsetHeightName = OffsetHeight.HeightName.Standard,
                },
            };
            return JsonUtility.ToJson(scene);
        }

        static JsonNode Send(HttpClient http, string token, HttpMethod method, string path, JsonNode body)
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
}
