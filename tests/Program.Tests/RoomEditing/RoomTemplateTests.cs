using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The room templates picker (UIRoomTemplatesManager, UIRoomTemplate): a card per room of the
    /// spec (and of its project), loading one after a warning (undoable), deleting one, a new room.
    /// </summary>
    public class RoomTemplateTests
    {
        static UIRoomTemplatesManager Picker => UIManager.Instance.uIRoomTemplatesManager;

        static float RoomWidth() => MeshCreator.instance.wallProperties.Max(w => w.wallPoints.x) - MeshCreator.instance.wallProperties.Min(w => w.wallPoints.x);

        [Fact]
        public void APickedTemplateIsLoadedAfterTheWarningAndUndoGoesBack()
        {
            Editing.Open(Editing.Seed());
            Assert.Equal(new[] { "Rectangular Room", "Square Room" }, Picker.specRoomTemplateUIObjects.Select(c => c.roomTemplateTitle.text));
            Assert.Equal(new[] { true, false }, Picker.specRoomTemplateUIObjects.Select(c => c.selectionOverlay.activeSelf));
            Assert.Equal("False\n", Editing.Run("get UIRoomTemplatesManager.projectRoomTemplatesHolder.activeSelf"));

            Picker.specRoomTemplateUIObjects[1].RoomTemplateSelected();
            Assert.Equal("True\nLoading Square Room\n", Editing.Run("get UIWarningWindow.gameObject.activeSelf", "get UIWarningWindow.LeftAlignedTitle"));
            Editing.Run("call UIWarningWindow.OnContinueButtonClicked", "wait");
            Assert.Equal("2", RoomManager.Instance.currentRoomDefinition.roomId);
            Assert.Equal(3f, RoomWidth());
            Assert.Equal(new[] { false, true }, Picker.specRoomTemplateUIObjects.Select(c => c.selectionOverlay.activeSelf));

            Editing.Run("call MainScreenController.OnUndoButtonPressed", "wait");
            Assert.Equal("1", RoomManager.Instance.currentRoomDefinition.roomId);
            Assert.Equal(4f, RoomWidth());
            Assert.Equal(new[] { true, false }, Picker.specRoomTemplateUIObjects.Select(c => c.selectionOverlay.activeSelf));
        }

        [Fact]
        public void ADeletedTemplateLeavesTheSpecAndANewRoomOpensTheEditor()
        {
            Editing.Open(Editing.Seed());
            Picker.specRoomTemplateUIObjects[1].OnDeleteButton();
            Editing.Run("wait");
            Assert.Equal(new[] { "1" }, RoomManager.Instance.specRoomDefinitions.Select(r => r.roomId));
            Assert.Equal(new[] { "Rectangular Room" }, Picker.specRoomTemplateUIObjects.Select(c => c.roomTemplateTitle.text));
            Assert.Equal("True\n", Editing.Run("get UIManager.roomTemplateSyncPanel.activeSelf"));

            Editing.Run("call UIRoomTemplatesManager.OnCreateNewRoomButton");
            Assert.True(Editing.WaitFor("RoomEdit2D"));
            Editing.Run("wait");
            Assert.Equal(4, UIRoomEditor.instance.followPoints.Count);
            Assert.Equal(new[] { "3.00", "4.00", "3.00", "4.00" }, Editing.WallLabels());
        }

        /// <summary>A project's room can be deleted only by the project's creator or a collaborator.</summary>
        [Fact]
        public void OnlyTheProjectsCreatorOrACollaboratorDeletesAProjectRoom()
        {
            foreach (var (mine, deleted) in new[] { (false, false), (true, true) })
            {
                Editing.Open(Editing.Seed(Editing.Project(mine, "other@northwind.example")));
                Assert.Equal("True\n", Editing.Run("get UIRoomTemplatesManager.projectRoomTemplatesHolder.activeSelf"));
                var card = Assert.Single(Picker.projectRoomTemplateUIObjects);
                card.OnDeleteButton();
                Editing.Run("wait");
                Assert.Equal(deleted ? 0 : 1, RoomManager.Instance.projectRoomDefinitions.Count);
                Assert.Equal(deleted ? 0 : 1, Picker.projectRoomTemplateUIObjects.Count);
            }
        }
    }
}
