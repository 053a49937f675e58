/*
 * Checks the 2D room editor, opened with Editing.Open2D on a seeded spec whose current room is the
 * 4 by 3 rectangle: corner markers and wall labels, the metric and imperial fields, their ranges
 * and how they rebuild MeshCreator's walls, and saving. Saving starts at OnConfirmButton, which
 * shows the save-location panel when the user may save into the spec's project and otherwise the
 * override or save-as-new warning. Tests that switch to imperial units restore metric in finally,
 * since the setting outlives the test and other asserts read metric text.
 */
using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The 2D room editor (UIRoomEditor): entered from the 3D room with the view button, its
    /// corner markers and wall lengths, its fields, saving the room into the spec or the project,
    /// and back to the 3D room.
    /// </summary>
    public class RoomEditorTests
    {
        [Fact]
        public void TheEditorShowsCornersAndWallLengthsInMetresOrFeetAndLeavesToThe3DRoom()
        {
            Editing.Open2D(Editing.Seed());
            var editor = UIRoomEditor.instance;

            var corners = new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) };
            // Each marker's target is its world corner, and its screen position is that corner
            // projected by the editor camera, compared in 2D.
            Assert.Equal(corners, editor.followPoints.Select(p => p.target));
            Assert.Equal(corners.Select(c => (Vector2)editor.roomEditorCamera.WorldToScreenPoint(c)), editor.followPoints.Select(p => (Vector2)p.transform.position));
            // Walls go round from the first corner: (-2, -1.5) to (-2, 1.5) is 3 m, then 4 m along
            // x, and so on.
            Assert.Equal(new[] { "3.00", "4.00", "3.00", "4.00" }, Editing.WallLabels());
            Assert.Equal("Rectangular Room\n0.15\n2.75\n0.10\n", TestHost.Run("get UIRoomEditor.roomNameField", "get UIRoomEditor.wallThicknessField_Meters",
                "get UIRoomEditor.ceilingHeightField_Meters", "get UIRoomEditor.snappingValueField_Meters"));

            try
            {
                TestHost.Run("set UISettingsManager.metricToggle false", "wait");
                // 3 m is 9 ft 10.1 in and 4 m is 13 ft 1.5 in, shown with whole inches.
                Assert.Equal(new[] { "9'10\"", "13'1\"", "9'10\"", "13'1\"" }, Editing.WallLabels());
                // The imperial panel replaces the metric one; the 0.15 m wall shows as 0 ft 6 in
                // and the 2.75 m ceiling as 9 ft.
                Assert.Equal("False\nTrue\n0\n6\n9\n", TestHost.Run("get UIRoomEditor.inputOptionsPanel_Metric.activeSelf", "get UIRoomEditor.inputOptionsPanel_Imperial.activeSelf",
                    "get UIRoomEditor.wallThicknessField_Feet", "get UIRoomEditor.wallThicknessField_Inches", "get UIRoomEditor.ceilingHeightField_Feet"));
            }
            finally
            {
                TestHost.Run("set UISettingsManager.metricToggle true", "wait");
            }

            // Pressing the perspective view background leaves the editor; once RoomEdit3D is
            // reached the markers, wall labels and name panel are gone.
            TestHost.Press(UIManager.Instance.editViews.perspViewBG);
            Assert.True(TestHost.WaitFor("RoomEdit3D"));
            TestHost.Run("wait");
            Assert.Empty(editor.followPoints);
            Assert.Empty(editor.wallScales);
            Assert.Equal("False\n", TestHost.Run("get UIRoomEditor.roomNamePanel.activeSelf"));
        }

        [Fact]
        public void FieldsKeepTheirRangesAndRebuildTheRoom()
        {
            Editing.Open2D(Editing.Seed());

            TestHost.Run("set UIRoomEditor.wallThicknessField_Meters 0.9");
            // 0.9 is above the field's range and is kept as 0.50, which MeshCreator takes as the
            // back wall distance.
            Assert.Equal("0.50\n", TestHost.Run("get UIRoomEditor.wallThicknessField_Meters"));
            Assert.Equal(0.5f, MeshCreator.instance.backWallDistance);
            // The back wall behind the first wall (x = -2) now reaches 0.5 m out.
            Assert.Equal(-2.5f, MeshCreator.instance.backWalls[0].GetComponent<Renderer>().bounds.min.x, 3);
            // A cleared field counts as 0: the ceiling takes its lowest height.
            TestHost.Run("set UIRoomEditor.ceilingHeightField_Meters \"\"");
            // The field is rewritten as 2.00 and the mesh takes the same height.
            Assert.Equal(("2.00", 2f), (TestHost.Get("UIRoomEditor.ceilingHeightField_Meters"), MeshCreator.instance.ceilingHeight));

            try
            {
                TestHost.Run("set UISettingsManager.metricToggle false", "wait");
                // 7 ft 15 in carries into 8 ft 3 in (2.51 m).
                TestHost.Run("set UIRoomEditor.ceilingHeightField_Feet 7", "set UIRoomEditor.ceilingHeightField_Inches 15");
                Assert.Equal("8\n3\n", TestHost.Run("get UIRoomEditor.ceilingHeightField_Feet", "get UIRoomEditor.ceilingHeightField_Inches"));
                // 8 ft 3 in is 99 in, and 99 × 0.0254 = 2.5146 m; the back walls' top follows the
                // ceiling.
                Assert.Equal(2.5146f, MeshCreator.instance.ceilingHeight, 3);
                Assert.Equal(2.5146f, MeshCreator.instance.backWalls[0].GetComponent<Renderer>().bounds.max.y, 3);
            }
            finally
            {
                TestHost.Run("set UISettingsManager.metricToggle true", "wait");
            }
        }

        [Fact]
        public void SavingAsNewAddsTheRoomToTheSpecsTemplatesAndReturnsTo3D()
        {
            Editing.Open2D(Editing.Seed());

            // The room is already one of the spec's, so saving asks: override or save as new.
            TestHost.Run("set UIRoomEditor.roomNameField \"Wide Room\"");
            // The room is in the spec and the spec has no project, so confirming goes straight to
            // the warning, titled with the typed name.
            TestHost.Press(UIRoomEditor.instance, "OnConfirmButton");
            Assert.Equal("True\nFalse\nSaving Wide Room\n", TestHost.Run("get UIRoomEditor.saveWarningPanel.activeSelf",
                "get UIRoomEditor.saveLocationPanel.activeSelf", "get UIRoomEditor.saveWarningTitleText"));
            TestHost.Press(UIRoomEditor.instance, "OnSaveAsNewButton");
            Assert.True(TestHost.WaitFor("RoomEdit3D"));
            TestHost.Run("wait");

            var rooms = RoomManager.Instance.specRoomDefinitions;
            // Save as new appends the renamed room after the seeded two and makes it the current
            // room; its card is the only one selected.
            Assert.Equal(new[] { "Rectangular Room", "Square Room", "Wide Room" }, rooms.Select(r => r.roomName));
            Assert.Equal(rooms[2].roomId, RoomManager.Instance.currentRoomDefinition.roomId);
            var cards = UIManager.Instance.uIRoomTemplatesManager.specRoomTemplateUIObjects;
            Assert.Equal(new[] { false, false, true }, cards.Select(c => c.selectionOverlay.activeSelf));
            // The new template is only local, so the template sync panel is up.
            Assert.Equal("False\nTrue\n", TestHost.Run("get UIRoomEditor.saveWarningPanel.activeSelf", "get UIManager.roomTemplateSyncPanel.activeSelf"));
        }

        [Fact]
        public void OverridingStoresTheEditedRoomUnderItsId()
        {
            var spec = Editing.Seed();
            Editing.Open2D(spec);
            // The corner is dropped just off (3, 0, 1.5); the stored x of 3 shows the drop was
            // snapped to the grid.
            Editing.DragCorner(2, new Vector3(3.04f, 0, 1.54f));

            TestHost.Press(UIRoomEditor.instance, "OnConfirmButton");
            TestHost.Press(UIRoomEditor.instance, "OnOverrideButton");
            Assert.True(TestHost.WaitFor("RoomEdit3D"));
            // Uploads the templates so the server's copy can be read.
            TestHost.Run("press SaveRoomTemplatesRemotely", "wait");

            // The ids stay 1 and 2: the override replaced room 1 in place and added none.
            Assert.Equal(new[] { "1", "2" }, RoomManager.Instance.specRoomDefinitions.Select(r => r.roomId));
            Assert.Equal(3f, RoomManager.Instance.specRoomDefinitions[0].wallProperties[2].wallPoints.x, 3);
            var stored = TestHost.Server.Specs[long.Parse(spec.Id)].Config["config"]["roomTemplate"]["roomDefinition"].AsArray();
            Assert.Equal(2, stored.Count);
            // The server holds the same two rooms, with the moved corner at x 3.
            Assert.Equal(3.0, (double)stored[0]["wallProperties"][2]["wallPoints"]["x"], 3);
        }

        /// <summary>
        /// In a project's spec, the project's creator and its collaborators (email as written) choose
        /// where the room goes; anyone else saves it in the spec.
        /// </summary>
        [Fact]
        public void OnlyTheProjectsCreatorOrCollaboratorsChooseToSaveIntoTheProject()
        {
            // Each case gives whether the user created the project, the collaborator email on it,
            // and whether the save-location panel is expected; the second case lists the user's
            // own address, the third someone else's.
            foreach (var (mine, collaborator, rights) in new[] { (true, "other@northwind.example", true), (false, TestHost.User, true), (false, "Designer@Northwind.example", false) })
            {
                var spec = Editing.Seed(Editing.Project(mine, collaborator));
                Editing.Open2D(spec);
                TestHost.Run("press OnConfirmButton");
                // Exactly one of the two panels shows: the location panel with rights, the warning
                // without.
                Assert.Equal(rights + "\n" + !rights + "\n", TestHost.Run("get UIRoomEditor.saveLocationPanel.activeSelf", "get UIRoomEditor.saveWarningPanel.activeSelf"));
                // Only the creator's case goes on to save into the spec.
                if (!mine) continue;
                // Into the spec, which has the room already: override or save as new.
                TestHost.Press(UIRoomEditor.instance, "OnSaveToSpecButton");
                // Choosing the spec closes the location panel and opens the override or
                // save-as-new warning, since the spec has the room already.
                Assert.Equal("False\nTrue\n", TestHost.Run("get UIRoomEditor.saveLocationPanel.activeSelf", "get UIRoomEditor.saveWarningPanel.activeSelf"));
            }
        }
    }
}
