/*
 * These tests cover the path a scene takes between the server and the local cache. Rooms.SaveScene
 * or TestHost.NewSpec puts a scene on the fake server, and TestHost.Open loads it into RoomManager
 * and writes the cache files under Application.persistentDataPath. Toolbar and panel presses then
 * upload it back to TestHost.Server. The assertions read the server's stored JSON or the cache
 * files directly. Each test makes its own spec, and its own project where one is needed, so no
 * test relies on another's scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomJobs
{
    /// <summary>
    /// The spec's and the project's scenes kept in the local cache and in step with the server
    /// (SpecSceneManager, ProjectConfigManager), and the room templates' upload.
    /// </summary>
    public class SceneSyncJobTests
    {
        /// <summary>
        /// A 4 m by 3 m room centred on the origin: x runs from -2 to 2 and z from -1.5 to 1.5. The
        /// corners are listed in order around the floor, and it is used as the one template of
        /// seeded scenes.
        /// </summary>
        static readonly Vector3[] Rectangle = { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) };

        /// <summary>
        /// Spec ids are handled as strings, but the fake server keys its specs by number, so the id
        /// is parsed here. Each call reads the stored config again, so a read after an upload sees
        /// the new scene.
        /// </summary>
        static JsonNode SpecScene(string specId) => TestHost.Server.Specs[long.Parse(specId)].Config["config"];

        [Fact]
        public void ANewSpecStartsFromTheDefaultRoomWhichIsCachedAndUploadedAndTheToolbarSavesTheRoomOnShow()
        {
            string specId = TestHost.NewSpec("Cache");
            TestHost.Open(specId);
            // The server already holds the default room right after the first open, so opening a
            // new spec uploads its scene.
            Assert.Equal("Rectangular Room", (string)SpecScene(specId)["roomTemplate"]["roomDefinition"][0]["roomName"]);
            Assert.Contains("Rectangular Room", File.ReadAllText(Path.Combine(Application.persistentDataPath, "CachedSpecs", specId + "_scene.json")));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "CachedSpecs", specId + "_vsbconfig.json")));

            // A corner taken out in the room editor, then the spec saved (and the warning confirmed).
            TestHost.Run("press SetOrthoView", "wait");
            // The second corner's handle is selected in the orthographic view before DeletePoint
            // removes it.
            TestHost.Press(UIRoomEditor.instance.followPoints[1]);
            TestHost.Run("press DeletePoint", "press SetPerspView", "wait");
            TestHost.Run("press OnSaveSpecRemotelyButtonPressed", "press OnContinueButtonClicked", "wait");
            // The four corners of the default room, less the one deleted, leave three wall
            // properties.
            Assert.Equal(3, SpecScene(specId)["currentRoomDefinition"]["wallProperties"].AsArray().Count);
            Assert.Equal(1001, (long)SpecScene(specId)["modifiedBy"]);
        }

        [Fact]
        public void AnEmptyCachedSceneIsRebuiltFromTheDefaultRoomOnTheNextOpen()
        {
            string specId = TestHost.NewSpec("Empty cache");
            TestHost.Open(specId);
            string cached = Path.Combine(Application.persistentDataPath, "CachedSpecs", specId + "_scene.json");
            // Emptying the cache file, rather than deleting it, tests the case where a cached file
            // exists but holds no scene.
            File.WriteAllText(cached, "");

            TestHost.Open(specId);
            // Room ids are the spec id followed by a four-digit counter, so the rebuilt default
            // room is the first room, 0001.
            Assert.Equal(new[] { specId + "0001" }, RoomManager.Instance.specRoomDefinitions.Select(r => r.roomId));
            Assert.Contains("Rectangular Room", File.ReadAllText(cached));
        }

        [Fact]
        public void ALaterSceneOnTheServerIsOfferedInTheSyncPanelAndTakenOnRequest()
        {
            string specId = TestHost.NewSpec("Sync");
            Rooms.SaveScene(specId, "Lobby", Rectangle);
            TestHost.Open(specId);   // the first scene the server gives is taken at once
            Assert.Equal("Lobby", RoomManager.Instance.specRoomDefinitions.Single().roomName);
            Assert.False(UIManager.Instance.syncPanel.activeSelf);

            // Saved later on another computer (a wider room), found by the toolbar's check.
            Rooms.SaveScene(specId, DateTime.Now.AddMinutes(5), "Wide Lobby", new Vector3(-3, 0, -1.5f), new Vector3(-3, 0, 1.5f), new Vector3(3, 0, 1.5f), new Vector3(3, 0, -1.5f));
            // The check only raises the panel; the next assertion shows the loaded room is still
            // the old one.
            TestHost.Run("press CheckForSyncUpdates", "wait");
            Assert.True(UIManager.Instance.syncPanel.activeSelf);
            Assert.Equal("Lobby", RoomManager.Instance.specRoomDefinitions.Single().roomName);

            TestHost.Run("press OnSyncSpecDORRATECConfigButtonPressed", "wait");
            Assert.False(UIManager.Instance.syncPanel.activeSelf);
            Assert.Equal("Wide Lobby", RoomManager.Instance.specRoomDefinitions.Single().roomName);
            // Index 2 is the third corner of the wide room, (3, 0, 1.5), so the walls are rebuilt
            // from the taken scene and not only renamed.
            Assert.Equal(new Vector3(3, 0, 1.5f), MeshCreator.instance.wallProperties[2].wallPoints);
        }

        [Fact]
        public void ASpecOfANewProjectGivesTheProjectItsRoomsCachedAndUploadedAndTakesTheirChangesOnTheNextOpen()
        {
            long projectId = Rooms.NewProject(TestHost.Unique("Tower"));
            string specId = TestHost.NewSpec("Tower lobby", projectId);
            Rooms.SaveScene(specId, "Lobby", Rectangle);
            TestHost.Open(specId);

            var stored = TestHost.Server.Projects[projectId].Config["config"][0];
            // lastRoomId 1 matches the counter ending the only room's id, projectId + "0001".
            Assert.Equal((projectId + "0001", 1), ((string)stored["roomDefinition"][0]["roomId"], (int)stored["lastRoomId"]));
            Assert.Single(stored["roomDefinition"][0]["lights"].AsArray());
            Assert.Equal(new[] { projectId + "0001" }, RoomManager.Instance.projectRoomDefinitions.Select(r => r.roomId));
            // Project caches live under Assets/CachedProjects, not beside the spec caches in
            // CachedSpecs.
            string cache = Path.Combine(Application.persistentDataPath, "Assets", "CachedProjects");
            Assert.Contains(projectId + "0001", File.ReadAllText(Path.Combine(cache, projectId + "_scene.json")));
            Assert.True(File.Exists(Path.Combine(cache, projectId + "_vsbconfig.json")));

            // Renamed on another computer.
            var renamed = stored.DeepClone();
            renamed["roomDefinition"][0]["roomName"] = "Tower Standard";
            // The copy goes back wrapped in a one-element config array, the same shape read from
            // Config["config"][0] above.
            TestHost.Api(HttpMethod.Patch, "/project/" + projectId + "/dorratecConfig", new JsonObject { ["config"] = new JsonArray(renamed) });
            TestHost.Open(specId);
            Assert.Equal("Tower Standard", RoomManager.Instance.projectRoomDefinitions.Single().roomName);
        }

        [Fact]
        public void TheSyncPanelsButtonUploadsTheSpecsAndTheProjectsTemplatesThereOnTheNextOpen()
        {
            long projectId = Rooms.NewProject(TestHost.Unique("Annex"));
            string specId = TestHost.NewSpec("Annex lobby", projectId);
            Rooms.SaveScene(specId, "Lobby", Rectangle);
            TestHost.Open(specId);
            RoomTemplateJobTests.SaveNewRoom("Annex Room");
            RoomTemplateJobTests.SaveNewRoom("Annex Standard", toProject: true);
            Assert.True(UIManager.Instance.roomTemplateSyncPanel.activeSelf);

            // With the last connection check failed nothing goes, and the panel stays for a retry.
            TestHost.Run("set ConnectivityChecker.isConnected false", "press SaveRoomTemplatesRemotely", "wait");
            Assert.True(UIManager.Instance.roomTemplateSyncPanel.activeSelf);
            // The spec's templates on the server still hold only the seeded Lobby.
            Assert.Single(SpecScene(specId)["roomTemplate"]["roomDefinition"].AsArray());

            TestHost.Run("press SaveRoomTemplatesRemotely", "wait");
            Assert.False(UIManager.Instance.roomTemplateSyncPanel.activeSelf);
            Assert.Equal(new[] { "Lobby", "Annex Room" }, SpecScene(specId)["roomTemplate"]["roomDefinition"].AsArray().Select(r => (string)r["roomName"]));
            Assert.Equal(1001, (long)SpecScene(specId)["modifiedBy"]);
            var projectRooms = TestHost.Server.Projects[projectId].Config["config"][0]["roomDefinition"].AsArray();
            // The project's templates start from the default Rectangular Room, with the room saved
            // to the project appended after it.
            Assert.Equal(new[] { "Rectangular Room", "Annex Standard" }, projectRooms.Select(r => (string)r["roomName"]));

            TestHost.Open(specId);
            Assert.Equal(new[] { "Rectangular Room", "Annex Standard" }, RoomManager.Instance.projectRoomDefinitions.Select(r => r.roomName));
        }
    }
}
