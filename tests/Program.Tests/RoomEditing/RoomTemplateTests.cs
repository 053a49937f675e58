using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The room templates picker (UIRoomTemplatesManager, UIRoomTemplate): a card per room of the
    /// spec (and of its project), the current one lit, loading one after a warning.
    /// </summary>
    public class RoomTemplateTests
    {
        static UIRoomTemplatesManager Picker => UIManager.Instance.uIRoomTemplatesManager;

        static float RoomWidth() => MeshCreator.instance.wallProperties.Max(w => w.wallPoints.x) - MeshCreator.instance.wallProperties.Min(w => w.wallPoints.x);

        [Fact]
        public void APickedTemplateLoadsOnlyIfTheWarningIsAcceptedAndItsCardIsLit()
        {
            Editing.Open(Editing.Seed());
            Assert.Equal(new[] { "Rectangular Room", "Square Room" }, Picker.specRoomTemplateUIObjects.Select(c => c.roomTemplateTitle.text));
            Assert.Equal(new[] { true, false }, Picker.specRoomTemplateUIObjects.Select(c => c.selectionOverlay.activeSelf));
            Assert.Equal("False\n", TestHost.Run("get UIRoomTemplatesManager.projectRoomTemplatesHolder.activeSelf"));

            // Cancelled, the warning leaves the room as it is and forgets the card.
            TestHost.Press(Picker.specRoomTemplateUIObjects[1]);
            Assert.Equal("True\nLoading Square Room\n", TestHost.Run("get UIWarningWindow.gameObject.activeSelf", "get UIWarningWindow.LeftAlignedTitle"));
            TestHost.Press(UIManager.Instance.warningPopUp, "OnCancelButtonClicked");
            TestHost.Run("wait");
            Assert.Equal("1", RoomManager.Instance.currentRoomDefinition.roomId);
            Assert.Null(UIManager.Instance.warningPopUp.OnWarningWindowContinue);

            TestHost.Press(Picker.specRoomTemplateUIObjects[1]);
            TestHost.Press(UIManager.Instance.warningPopUp, "OnContinueButtonClicked");
            TestHost.Run("wait");
            Assert.Equal("2", RoomManager.Instance.currentRoomDefinition.roomId);
            Assert.Equal(3f, RoomWidth());
            Assert.Equal(new[] { false, true }, Picker.specRoomTemplateUIObjects.Select(c => c.selectionOverlay.activeSelf));

            // A card's edit button puts the room editor's name panel and corner markers up.
            TestHost.Press(Picker.specRoomTemplateUIObjects[1], "EditRoom");
            Assert.Equal((true, MeshCreator.instance.wallProperties.Count), (UIRoomEditor.instance.roomNamePanel.activeSelf, UIRoomEditor.instance.followPoints.Count));
        }
    }
}
