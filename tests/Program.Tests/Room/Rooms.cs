using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomJobs
{
    /// <summary>
    /// The room jobs' data and input: scenes and projects of the seeded account saved through the
    /// server's API as the web portal would (TestHost opens a spec from the spec list into the 3D
    /// room), the pointer over the 2D room editor's view, wall decor placed there.
    /// </summary>
    static class Rooms
    {
        /// <summary>
        /// Saves the spec's scene on the server as an earlier session of the application did: the
        /// room given (by corners) as its one template and the room on show. A spec of a project
        /// can't be opened before that (SpecSceneManager.SaveSpecRoomsRemotely throws on a spec
        /// with no scene, as its comment says).
        /// </summary>
        public static void SaveScene(string specId, string roomName, params Vector3[] corners) => SaveScene(specId, DateTime.Now, roomName, corners);

        public static void SaveScene(string specId, DateTime when, string roomName, params Vector3[] corners)
        {
            var scene = TestHost.Scene(specId, TestHost.Room(roomName, specId + "0001", corners, new List<RoomDefinition.CustomLight> { new RoomDefinition.CustomLight() }));
            scene.modifiedDate = when.ToString();
            scene.roomTemplate.roomTitle = null;   // as the application saves it: it writes no title
            TestHost.SaveScene(scene);
        }

        /// <summary>A new project of the seeded account; its id.</summary>
        public static long NewProject(string name) =>
            (long)TestHost.Api(HttpMethod.Post, "/project/blank-spec", new JsonObject { ["name"] = name })["project"]["project"][0]["id"];

        /// <summary>Equal within a millimetre.</summary>
        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

        /// <summary>The mouse over a point of the room in the 2D room editor's view.</summary>
        public static string Over(Vector3 world)
        {
            var screen = UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(world);
            return $"mouse {screen.x} {screen.y}";
        }

        /// <summary>Picks the wall decor of the type with the room editor's add button and puts it where the mouse is over the point.</summary>
        public static void Place(WALL_DECOR_TYPE type, Vector3 world) =>
            TestHost.Run("press Add" + type, Over(world), "wait 0.2", Over(world) + " 0", "wait 0.1");
    }
}
