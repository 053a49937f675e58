using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomJobs
{
    /// <summary>
    /// The room jobs' start: the main scene through the host loop, the seeded account logged in, a
    /// spec (seeded through the server's API as the web portal would make it) opened from the spec
    /// list into the 3D room.
    /// </summary>
    static class Rooms
    {
        /// <summary>A new spec of the seeded account, in the project if one is given; its id.</summary>
        public static string NewSpec(string name, long projectId = 0)
        {
            var spec = Send(HttpMethod.Post, "/spec", new JsonObject { ["name"] = name })["spec"]["spec"][0];
            string id = spec["id"].ToString();
            if (projectId != 0) Send(HttpMethod.Post, "/project/" + projectId + "/spec/" + id, null);
            return id;
        }

        /// <summary>
        /// Saves the spec's scene on the server as an earlier session of the application did: the
        /// room given (by corners) as its one template and the room on show. A spec of a project
        /// can't be opened before that (SpecSceneManager.SaveSpecRoomsRemotely throws on a spec
        /// with no scene, as its comment says).
        /// </summary>
        public static void SaveScene(string specId, string roomName, params Vector3[] corners) => SaveScene(specId, DateTime.Now, roomName, corners);

        public static void SaveScene(string specId, DateTime when, string roomName, params Vector3[] corners)
        {
            var walls = new List<WallProperties>();
            foreach (var corner in corners)
                walls.Add(new WallProperties(corner, new List<float>(), new List<Color>(), new List<MaterialTileObject>(), new List<int>(), false, false,
                    new List<GameObject>(), new List<string>(), new List<Vector3>()));
            var room = new RoomDefinitionJson(new RoomDefinition(roomName, walls, specId + "0001", Color.white, null, -1, null, 0,
                0.15f, 2.75f, 0.1f, new List<RoomDefinition.CustomLight> { new RoomDefinition.CustomLight() }));
            var scene = new SpecSceneModel(specId) { modifiedBy = 1001, modifiedDate = when.ToString(), currentRoomDefinition = room };
            scene.roomTemplate.currentRoomId = room.roomId;
            scene.roomTemplate.lastRoomId = 1;
            scene.roomTemplate.roomDefinition = new[] { room };
            Send(HttpMethod.Patch, "/spec/" + specId + "/dorratecConfig", new JsonObject { ["config"] = JsonNode.Parse(JsonUtility.ToJson(scene)) });
        }

        /// <summary>A new project of the seeded account; its id.</summary>
        public static long NewProject(string name) =>
            (long)Send(HttpMethod.Post, "/project/blank-spec", new JsonObject { ["name"] = name })["project"]["project"][0]["id"];

        /// <summary>Starts the application, logs in and opens the spec from the spec list: the room is shown.</summary>
        public static void Open(string specId)
        {
            _ = TestHost.Server;
            EngineHost.Reset();
            InputSimulation.Reset();
            // As in a new process: no handlers of an earlier run's objects on the static events
            // (EventManager's OnDisable skips them when StateManager went first).
            EventManager.MouseDownEvent = null;
            EventManager.MouseUpEvent = null;
            EventManager.MouseMoveEvent = null;
            EventManager.ClickEvent = null;
            EventManager.DoubleClickEvent = null;
            EventManager.DraggingEvent = null;
            Host.Load("MainScene");
            Assert.True(WaitFor("Login"), "no Login state");
            TestHost.Run(
                "set UILoginManager.usernameField " + TestHost.User,
                "set UILoginManager.passwordField " + TestHost.Password,
                "call UILoginManager.OnLoginButton");
            Assert.True(WaitFor("SpecSelection"), "no SpecSelection state");
            string output = TestHost.Run("wait", "call UISpecSelectionManager.SelectSpec " + specId + " Room");
            Assert.True(WaitFor("RoomEdit3D", log => output += log), "no RoomEdit3D state:\n" + output);
            TestHost.Run("wait");
        }

        /// <summary>
        /// Frames until the state machine is in the state: until nothing is pending (web requests take
        /// real time), then a second of game time, at most 30 times.
        /// </summary>
        public static bool WaitFor(string state, Action<string> printed = null)
        {
            for (int i = 0; i < 30; i++)
            {
                if (TestHost.Run("call StateManager.isCurrentState " + state) == "True\n") return true;
                printed?.Invoke(TestHost.Run("wait", "wait 1"));
            }
            return false;
        }

        /// <summary>Equal within a millimetre.</summary>
        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

        static string token;

        /// <summary>The mouse over a point of the room in the 2D room editor's view.</summary>
        public static string Over(Vector3 world)
        {
            var screen = UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(world);
            return $"mouse {screen.x} {screen.y}";
        }

        /// <summary>Picks the wall decor of the type (from the room editor's panel) and puts it where the mouse is over the point.</summary>
        public static void Place(WALL_DECOR_TYPE type, Vector3 world)
        {
            WallDecorPlacer.Instance.StartHoldingWallDecorMode(RoomManager.Instance.wallDecorPrefabs.Find(p => p.GetComponent<WallDecorType>().type == type));
            TestHost.Run(Over(world), "wait 0.2", Over(world) + " 0", "wait 0.1");
        }

        /// <summary>The server's API as another computer of the account uses it; the payload.</summary>
        public static JsonNode Send(HttpMethod method, string path, JsonNode body)
        {
            _ = TestHost.Server;
            using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("STANDIN_REDIRECT")) };
            if (token == null)
            {
                token = (string)Request(http, HttpMethod.Post, "/login", new JsonObject { ["username"] = TestHost.User, ["password"] = TestHost.Password })["auth"]["token"];
            }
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
}
