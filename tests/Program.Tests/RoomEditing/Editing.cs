using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The room-editing jobs' start: a spec of the seeded account with a drawing placed in its room
    /// (made through the server's API as the web portal would), opened from the spec list into the
    /// 3D room of the main scene, through the host loop.
    /// </summary>
    static class Editing
    {
        public record Spec(string Id, string DrawingId);

        /// <summary>
        /// A spec with the drawing "Sink wall" (a lavatory) placed in its current room, the 4 m by
        /// 3 m "Rectangular Room" (with decor: a door on its first wall and a ceiling light), beside
        /// a 3 m by 3 m "Square Room"; in the project if one is given.
        /// </summary>
        public static Spec Seed(long projectId = 0, bool decor = false)
        {
            string id = Send(HttpMethod.Post, "/spec", new JsonObject { ["name"] = "Editing " + Guid.NewGuid().ToString("N").Substring(0, 6) })["spec"]["spec"][0]["id"].ToString();
            if (projectId != 0) Send(HttpMethod.Post, "/project/" + projectId + "/spec/" + id, null);
            string drawingId = (string)Send(HttpMethod.Post, "/spec/" + id + "/drawing", null)["spec"]["drawing"][0]["id"];
            var lavatory = TestHost.Server.Products.First(p => (long)p["id"] == 41001).DeepClone();
            Send(HttpMethod.Patch, "/spec/" + id + "/drawing/" + drawingId, new JsonObject { ["name"] = "Sink wall", ["products"] = new JsonArray(lavatory) });
            var room = Room("Rectangular Room", "1", 2, 1.5f, decor);
            var scene = new SpecSceneModel(id) { modifiedBy = 1001, currentRoomDefinition = room };
            scene.roomTemplate.roomTitle = room.roomName;
            scene.roomTemplate.currentRoomId = room.roomId;
            scene.roomTemplate.lastRoomId = 2;
            scene.roomTemplate.roomDefinition = new[] { room, Room("Square Room", "2", 1.5f, 1.5f, false) };
            scene.drawingsInstances = new[]
            {
                new SpecSceneModel.DrawingInstanceModel
                {
                    drawingId = drawingId, drawingInstanceId = "1", drawingPosition = new Vector3(0, 0, 1.4f), drawingRotation = new Vector3(0, 180, 0),
                    mainProductOffsetHeight = new OffsetHeight(34f, OffsetHeight.HeightName.Standard, "34"),
                    mainProductOffsetHeightName = OffsetHeight.HeightName.Standard,
                },
            };
            Send(HttpMethod.Patch, "/spec/" + id + "/dorratecConfig", new JsonObject { ["config"] = JsonNode.Parse(JsonUtility.ToJson(scene)) });
            return new Spec(id, drawingId);
        }

        // A room of 2x by 2z metres round the middle, 2.75 m high; with decor a door half way along
        // its first wall (x = -x) and a light in the middle of the ceiling.
        static RoomDefinitionJson Room(string name, string roomId, float x, float z, bool decor)
        {
            var walls = new List<WallProperties>();
            foreach (var point in new[] { new Vector3(-x, 0, -z), new Vector3(-x, 0, z), new Vector3(x, 0, z), new Vector3(x, 0, -z) })
                walls.Add(new WallProperties(point, new List<float>(), new List<Color>(), new List<MaterialTileObject>(), new List<int>(), false, false,
                    new List<GameObject>(), new List<string>(), new List<Vector3>()));
            var lights = new List<RoomDefinition.CustomLight>();
            if (decor)
            {
                walls[0].wallDecor.Add(null);
                walls[0].wallDecorTypes.Add(WALL_DECOR_TYPE.Door.ToString());
                walls[0].wallDecorLocalPos.Add(new Vector3(-z, 0, 0));
                lights.Add(new RoomDefinition.CustomLight(new Vector3(0, 2.75f, 0), 1000, 4000, Color.white, true));
            }
            return new RoomDefinitionJson(new RoomDefinition(name, walls, roomId, Color.white, null, -1, null, 0, 0.15f, 2.75f, 0.1f, lights));
        }

        /// <summary>A project of the seeded account with the collaborators' emails; made by another user of its office if not mine.</summary>
        public static long Project(bool mine, params string[] collaborators)
        {
            var list = new JsonArray(collaborators.Select(e => (JsonNode)new JsonObject { ["email"] = e, ["specPermission"] = "edit" }).ToArray());
            long id = (long)Send(HttpMethod.Post, "/project/blank-spec", new JsonObject { ["name"] = "Editing project", ["collaborators"] = list })["project"]["project"][0]["id"];
            if (!mine) TestHost.Server.Projects[id].Data["createdBy"]["user"]["id"] = 1002;
            return id;
        }

        /// <summary>Starts the application, logs in and opens the spec from the spec list into the 3D room.</summary>
        public static void Open(Spec spec)
        {
            _ = TestHost.Server;
            EngineHost.Reset();
            InputSimulation.Reset();
            // As a new process starts: no drawing held or dragged, the pointer over no panel.
            DrawingPlacer.movingObject = DrawingPlacer.draggingObject = DrawingPlacer.draggingGizmo = EventManager.isDragging = false;
            UnityEngine.EventSystems.EventSystem.hostPointerOverUI = false;
            Host.Load("MainScene");
            Assert.True(WaitFor("Login"), "no Login state");
            Run("set UILoginManager.usernameField " + TestHost.User,
                "set UILoginManager.passwordField " + TestHost.Password,
                "call UILoginManager.OnLoginButton");
            Assert.True(WaitFor("SpecSelection"), "no SpecSelection state");
            Run("wait", "call UISpecSelectionManager.SelectSpec " + spec.Id + " Editing");
            Assert.True(WaitFor("RoomEdit3D"), "no RoomEdit3D state");
            Run("wait");
        }

        /// <summary>The spec opened, then the 2D room editor entered with the view button.</summary>
        public static void Open2D(Spec spec)
        {
            Open(spec);
            UIManager.Instance.editViews.orthoViewBG.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(WaitFor("RoomEdit2D"), "no RoomEdit2D state");
            Run("wait");
        }

        public static string Run(params string[] lines) => TestHost.Run(lines);

        /// <summary>Points within a millimetre (screen round trips leave float noise).</summary>
        public static readonly IEqualityComparer<Vector3> Near = new NearComparer();

        sealed class NearComparer : IEqualityComparer<Vector3>
        {
            public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-3f;
            public int GetHashCode(Vector3 v) => 0;
        }

        /// <summary>A left click where the world point shows in the 2D editor (pointer there, press, release).</summary>
        public static string Click2D(Vector3 world) => Click(UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(world));

        /// <summary>
        /// Drags the 2D editor's corner marker to where the world point shows: the pointer moves
        /// there, then the event system's drag calls reach the marker.
        /// </summary>
        public static void DragCorner(int corner, Vector3 to)
        {
            var marker = UIRoomEditor.instance.followPoints[corner];
            var screen = UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(to);
            Run(FormattableString.Invariant($"mouse {screen.x} {screen.y}"));
            marker.OnPointerDown(null);
            marker.OnBeginDrag(null);
            marker.OnDrag(null);
            marker.OnEndDrag(null);
            Run("wait");
        }

        /// <summary>The 3D room seen from inside at eye height, facing the sink wall (+z).</summary>
        public static void LookAtSinkWall()
        {
            var camera = Camera.main.transform;
            camera.parent.position = new Vector3(0, 0.9f, 0);
            camera.parent.eulerAngles = Vector3.zero;
            camera.localPosition = new Vector3(0, 0, -1);
            camera.localEulerAngles = Vector3.zero;
        }

        /// <summary>A left click where the world point shows in the 3D room.</summary>
        public static string Click3D(Vector3 world) => Click(Camera.main.WorldToScreenPoint(world));

        /// <summary>The spec's drawing in the room selected with a click (its floating menu and ruler show).</summary>
        public static DrawingObject SelectDrawing()
        {
            LookAtSinkWall();
            var drawing = SpecSceneManager.Instance.drawingsInScene[0];
            Click3D(drawing.mainProduct.colliders[0].bounds.center);
            Assert.Same(drawing, DrawingPlacer.Instance.GetSelectedDrawing());
            return drawing;
        }

        static string Click(Vector3 screen)
        {
            string at = FormattableString.Invariant($"mouse {screen.x} {screen.y}");
            return Run(at, at + " 0", at, "wait");
        }

        /// <summary>The spec's scene as the application keeps it on disk ({specId}_scene.json among the cached specs).</summary>
        public static SpecSceneModel SavedScene(Spec spec) =>
            JsonUtility.FromJson<SpecSceneModel>(System.IO.File.ReadAllText(System.IO.Path.Combine(AssetPathCommon.GetSpecCachePath(), spec.Id + "_scene.json")));

        /// <summary>The wall lengths the 2D editor shows, in wall order.</summary>
        public static string[] WallLabels() =>
            UIRoomEditor.instance.wallScales.Select(s => s.GetComponentInChildren<TMPro.TMP_Text>().text).ToArray();

        /// <summary>Frames (a second of game time at a time) until the state machine is in the state.</summary>
        public static bool WaitFor(string state)
        {
            for (int i = 0; i < 30; i++)
            {
                if (TestHost.Run("call StateManager.isCurrentState " + state) == "True\n") return true;
                TestHost.Run("wait 1");
            }
            return false;
        }

        static string token;

        static JsonNode Send(HttpMethod method, string path, JsonNode body)
        {
            _ = TestHost.Server;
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
}
