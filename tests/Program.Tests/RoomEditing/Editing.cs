using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The room-editing jobs' start: a spec of the seeded account with a drawing placed in its room
    /// (made through the server's API as the web portal would), opened from the spec list into the
    /// 3D room of the main scene (TestHost), or on into the 2D room editor; clicks and drags there.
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
            string id = TestHost.NewSpec(TestHost.Unique("Editing"), projectId);
            string drawingId = TestHost.NewDrawing(id, "Sink wall", 41001);
            var scene = TestHost.Scene(id, Room("Rectangular Room", "1", 2, 1.5f, decor), Room("Square Room", "2", 1.5f, 1.5f, false));
            scene.drawingsInstances = new[] { TestHost.Placed(drawingId, "1", new Vector3(0, 0, 1.4f)) };
            TestHost.SaveScene(scene);
            return new Spec(id, drawingId);
        }

        // A room of 2x by 2z metres round the middle; with decor a door half way along its first
        // wall (x = -x) and a light in the middle of the ceiling.
        static RoomDefinition Room(string name, string roomId, float x, float z, bool decor)
        {
            var room = TestHost.Room(name, roomId, TestHost.Rectangle(x, z));
            if (decor)
            {
                var wall = room.wallProperties[0];
                wall.wallDecor.Add(null);
                wall.wallDecorTypes.Add(WALL_DECOR_TYPE.Door.ToString());
                wall.wallDecorLocalPos.Add(new Vector3(-z, 0, 0));
                room.lights.Add(new RoomDefinition.CustomLight(new Vector3(0, 2.75f, 0), 1000, 4000, Color.white, true));
            }
            return room;
        }

        /// <summary>A project of the seeded account with the collaborators' emails; made by another user of its office if not mine.</summary>
        public static long Project(bool mine, params string[] collaborators)
        {
            var list = new JsonArray(collaborators.Select(e => (JsonNode)new JsonObject { ["email"] = e, ["specPermission"] = "edit" }).ToArray());
            long id = (long)TestHost.Api(HttpMethod.Post, "/project/blank-spec", new JsonObject { ["name"] = "Editing project", ["collaborators"] = list })["project"]["project"][0]["id"];
            if (!mine) TestHost.Server.Projects[id].Data["createdBy"]["user"]["id"] = 1002;
            return id;
        }

        /// <summary>Starts the application, logs in and opens the spec from the spec list into the 3D room.</summary>
        public static void Open(Spec spec) => TestHost.Open(spec.Id);

        /// <summary>The spec opened, then the 2D room editor entered with the view button.</summary>
        public static void Open2D(Spec spec)
        {
            Open(spec);
            TestHost.Press(UIManager.Instance.editViews.orthoViewBG);
            Assert.True(TestHost.WaitFor("RoomEdit2D"), "no RoomEdit2D state");
            TestHost.Run("wait");
        }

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
            TestHost.Run(FormattableString.Invariant($"mouse {screen.x} {screen.y}"));
            marker.OnPointerDown(null);
            marker.OnBeginDrag(null);
            marker.OnDrag(null);
            marker.OnEndDrag(null);
            TestHost.Run("wait");
        }

        /// <summary>A left click where the world point shows in the 3D room.</summary>
        public static string Click3D(Vector3 world) => Click(Camera.main.WorldToScreenPoint(world));

        /// <summary>The spec's drawing in the room selected with a click (its floating menu and ruler show).</summary>
        public static DrawingObject SelectDrawing()
        {
            TestHost.LookAtSinkWall();
            var drawing = SpecSceneManager.Instance.drawingsInScene[0];
            Click3D(drawing.mainProduct.colliders[0].bounds.center);
            Assert.Same(drawing, DrawingPlacer.Instance.GetSelectedDrawing());
            return drawing;
        }

        static string Click(Vector3 screen)
        {
            string at = FormattableString.Invariant($"mouse {screen.x} {screen.y}");
            return TestHost.Run(at, at + " 0", at, "wait");
        }

        /// <summary>The spec's scene as the application keeps it on disk ({specId}_scene.json among the cached specs).</summary>
        public static SpecSceneModel SavedScene(Spec spec) =>
            JsonUtility.FromJson<SpecSceneModel>(System.IO.File.ReadAllText(System.IO.Path.Combine(AssetPathCommon.GetSpecCachePath(), spec.Id + "_scene.json")));

        /// <summary>The wall lengths the 2D editor shows, in wall order.</summary>
        public static string[] WallLabels() =>
            UIRoomEditor.instance.wallScales.Select(s => s.GetComponentInChildren<TMPro.TMP_Text>().text).ToArray();
    }
}
