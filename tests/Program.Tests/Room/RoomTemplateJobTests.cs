using System.IO;
using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomJobs
{
    /// <summary>
    /// The spec's and the project's room templates (RoomManager with SpecSceneManager and
    /// ProjectConfigManager): saving, switching, deleting, their thumbnails, their upload.
    /// </summary>
    public class RoomTemplateJobTests
    {
        static RoomManager Rooms_ => RoomManager.Instance;

        // A new room drawn in the room editor (a fifth point on the far wall, a light), named and
        // saved as new: in a project's spec, into the spec or the project as chosen.
        internal static void SaveNewRoom(string name, bool toProject = false)
        {
            TestHost.Press(UIManager.Instance.uIRoomTemplatesManager, "OnCreateNewRoomButton");
            TestHost.Run("wait");
            Assert.True(TestHost.WaitFor("RoomEdit2D"));
            UIRoomEditor.instance.CreateWallPoint(new Vector3(0, 0, 2.5f), MeshCreator.instance.backWalls[1].transform);
            Rooms.Place(WALL_DECOR_TYPE.Light, new Vector3(1, 0, -0.5f));
            TestHost.Run($"set UIRoomEditor.roomNameField \"{name}\"", "press OnConfirmButton");
            if (UIRoomEditor.instance.saveLocationPanel.activeSelf) TestHost.Run(toProject ? "press OnSaveToProjectButton" : "press OnSaveToSpecButton");
            TestHost.Run("wait");
            Assert.True(TestHost.WaitFor("RoomEdit3D"));
        }

        [Fact]
        public void ARoomSavedAsNewJoinsTheSpecsTemplatesAndTemplatesAreSwitchedAndDeleted()
        {
            string specId = TestHost.NewSpec("Templates");
            TestHost.Open(specId);
            SaveNewRoom("Staff Room");

            // Saved with the spec's next room id, as a copy the room on show doesn't share.
            var saved = Rooms_.specRoomDefinitions.Last();
            Assert.Equal((specId + "0002", "Staff Room", 5), (saved.roomId, saved.roomName, saved.wallProperties.Count));
            Rooms.Near(new Vector3(1, 2.75f, -0.5f), Assert.Single(saved.lights).lightPosition);
            Assert.Equal(specId + "0002", Rooms_.currentRoomDefinition.roomId);
            MeshCreator.instance.UpdateWallPointLocation(2, new Vector3(0, 0, 3));
            Assert.Equal(new Vector3(0, 0, 2.5f), saved.wallProperties[2].wallPoints);
            var cards = UIManager.Instance.uIRoomTemplatesManager.specRoomTemplateUIObjects;
            Assert.Equal(new[] { "Rectangular Room", "Staff Room" }, cards.Select(c => c.roomTemplateTitle.text));
            Assert.Contains("\"Staff Room\"", File.ReadAllText(Path.Combine(AssetPathCommon.GetSpecCachePath(), specId + "_scene.json")));
            Assert.True(UIManager.Instance.roomTemplateSyncPanel.activeSelf);

            // The first card chosen (and confirmed) puts its room up; Ctrl+Z brings the saved one back.
            TestHost.Press(cards[0]);
            TestHost.Run("press OnContinueButtonClicked", "wait");
            Assert.Equal(4, MeshCreator.instance.backWalls.Count);
            InputSimulation.SetKey(KeyCode.LeftControl, true);
            TestHost.Run("key Z", "wait");
            Assert.Equal((specId + "0002", 5), (Rooms_.currentRoomDefinition.roomId, MeshCreator.instance.backWalls.Count));

            TestHost.Press(UIManager.Instance.uIRoomTemplatesManager.specRoomTemplateUIObjects[1], "OnDeleteButton");
            Assert.Equal(new[] { specId + "0001" }, Rooms_.specRoomDefinitions.Select(r => r.roomId));
        }

        [Fact]
        public void ARoomSavedToTheProjectKeepsItsLightAndOnlyTheProjectsPeopleDeleteIt()
        {
            long projectId = Rooms.NewProject(TestHost.Unique("Tower"));
            string specId = TestHost.NewSpec("Tower lobby", projectId);
            Rooms.SaveScene(specId, "Lobby", new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f));
            TestHost.Open(specId);
            SaveNewRoom("Tower Room", toProject: true);

            var saved = Rooms_.projectRoomDefinitions.Last();
            Assert.Equal((projectId + "0002", "Tower Room", 5), (saved.roomId, saved.roomName, saved.wallProperties.Count));
            Rooms.Near(new Vector3(1, 2.75f, -0.5f), Assert.Single(saved.lights).lightPosition);
            Assert.Equal(new[] { "Rectangular Room", "Tower Room" }, UIManager.Instance.uIRoomTemplatesManager.projectRoomTemplateUIObjects.Select(c => c.roomTemplateTitle.text));

            // Someone else's project: its templates stay.
            ProjectConfigManager.Instance.currentProject.createdBy.user.id = 1;
            TestHost.Press(UIManager.Instance.uIRoomTemplatesManager.projectRoomTemplateUIObjects[1], "OnDeleteButton");
            Assert.Equal(2, Rooms_.projectRoomDefinitions.Count);
            ProjectConfigManager.Instance.currentProject.createdBy.user.id = 1001;
            TestHost.Press(UIManager.Instance.uIRoomTemplatesManager.projectRoomTemplateUIObjects[1], "OnDeleteButton");
            Assert.Equal(new[] { projectId + "0001" }, Rooms_.projectRoomDefinitions.Select(r => r.roomId));
        }

        [Fact]
        public void EveryTemplateGetsA512PixelThumbnailFramingItsRoomFromAbove()
        {
            string specId = TestHost.NewSpec("Thumbnails");
            Rooms.SaveScene(specId, "Wide Room", new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(6, 0, 4), new Vector3(6, 0, 0));
            TestHost.Open(specId);

            var icons = Rooms_.projectRoomDefinitions.Concat(Rooms_.specRoomDefinitions).Select(r => r.icon).ToArray();
            Assert.Equal(2, icons.Length);
            Assert.All(icons, icon => Assert.Equal((512, 512), (icon.texture.width, icon.texture.height)));
            Assert.Same(Rooms_.specRoomDefinitions[0].icon, UIManager.Instance.uIRoomTemplatesManager.specRoomTemplateUIObjects[0].roomTemplateIcon.sprite);
            // The last one done, the spec's 6 m by 4 m room: the camera over its middle, framing
            // half its floor's diagonal and a tenth more; its texture given back.
            var camera = Rooms_.thumbnailCamera;
            Rooms.Near(new Vector3(3, 10, 2), camera.transform.position);
            Assert.Equal(Mathf.Sqrt(13) * 1.1f, camera.orthographicSize, 2);
            Assert.Null(camera.targetTexture);
        }
    }
}
