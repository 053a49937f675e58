using System.Linq;
using DORRATEC;
using DORRATEC.UndoRedo;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// Editing the room's corners in the 2D editor (UIFollowPoint, UIWallEditorFloating,
    /// UIDeletePoint): moved on the grid, added on a clicked wall, removed, each undoable.
    /// </summary>
    public class WallCornerTests
    {
        static Vector3[] Corners() => MeshCreator.instance.wallProperties.Select(w => w.wallPoints).ToArray();

        [Fact]
        public void MovedAddedAndRemovedCornersRedrawTheWallLengths()
        {
            Editing.Open2D(Editing.Seed());

            // Dragged out, on the 0.1 m grid: both walls at the corner get their new lengths.
            Editing.DragCorner(2, new Vector3(2.53f, 0, 2.07f));
            Assert.Equal(new Vector3(2.5f, 0, 2), Corners()[2], Editing.Near);
            Assert.Equal(new[] { "3.00", "4.53", "3.54", "4.00" }, Editing.WallLabels());
            TestHost.Run("press OnUndoButtonPressed", "wait");
            Assert.Equal(new[] { "3.00", "4.00", "3.00", "4.00" }, Editing.WallLabels());

            // A click on the wall along z = 1.5 highlights it and offers a corner where it was clicked.
            Editing.Click2D(new Vector3(0.5f, 0, 1.55f));
            var wall = MeshCreator.instance.backWalls[1].GetComponent<MeshRenderer>();
            Assert.Equal("Selected Wall", wall.material.name);
            TestHost.Press(UIRoomEditor.instance.wallOptions, "CreatePoint");
            TestHost.Run("wait");
            Assert.Equal(new Vector3(0.5f, 0, 1.55f), Corners()[2], Editing.Near);
            Assert.Equal(5, UIRoomEditor.instance.followPoints.Count);
            Assert.Equal(new[] { "3.00", "2.50", "1.50", "3.00", "4.00" }, Editing.WallLabels());
            Assert.Equal("null\n", TestHost.Run("get UIWallEditorFloating.wall"));

            // The new corner's marker clicked, then its delete option.
            TestHost.Press(UIRoomEditor.instance.followPoints[2]);
            Assert.Equal("2\n", TestHost.Run("get UIDeletePoint.id"));
            TestHost.Press(UIRoomEditor.instance.deleteWallPointOption);
            TestHost.Run("wait");
            Assert.Equal(4, UIRoomEditor.instance.followPoints.Count);
            Assert.Equal(new[] { "3.00", "4.00", "3.00", "4.00" }, Editing.WallLabels());
        }

        /// <summary>Ctrl+Z undoes the editor's own history while it is open, not the room's.</summary>
        [Fact]
        public void CtrlZInTheEditorUndoesTheEditorsHistoryOnly()
        {
            Editing.Open(Editing.Seed());
            Editing.SelectDrawing();
            TestHost.Run("press OnButtonReturnItemPressed", "wait");
            TestHost.Run("press SetOrthoView");
            Assert.True(TestHost.WaitFor("RoomEdit2D"));
            TestHost.Run("wait");
            Editing.DragCorner(0, new Vector3(-2.5f, 0, -1.5f));

            InputSimulation.SetKey(KeyCode.LeftControl, true);
            TestHost.Run("key Z", "wait");
            InputSimulation.SetKey(KeyCode.LeftControl, false);

            Assert.Equal(new Vector3(-2, 0, -1.5f), Corners()[0], Editing.Near);
            Assert.Equal(0, UndoRedoSystemRoomEditor.Instance.currentCommandIndex);
            Assert.Equal(1, UndoRedoSystem.Instance.currentCommandIndex);
            Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        }
    }
}
