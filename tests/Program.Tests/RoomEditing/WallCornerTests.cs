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
        public void ADraggedCornerSnapsToTheGridAndUndoPutsItBack()
        {
            Editing.Open2D(Editing.Seed());

            Editing.DragCorner(2, new Vector3(2.53f, 0, 2.07f));
            // On the 0.1 m grid; both walls at the corner rebuilt with their new lengths.
            Assert.Equal(2.5f, Corners()[2].x, 3);
            Assert.Equal(2.0f, Corners()[2].z, 3);
            Assert.Equal(new[] { "3.00", "4.53", "3.54", "4.00" }, Editing.WallLabels());
            Assert.Equal(2.5f, MeshCreator.instance.backWalls[2].transform.position.x, 3);

            Editing.Run("call MainScreenController.OnUndoButtonPressed", "wait");
            Assert.Equal(new Vector3(2, 0, 1.5f), Corners()[2], Editing.Near);
            Assert.Equal(new[] { "3.00", "4.00", "3.00", "4.00" }, Editing.WallLabels());

            Editing.Run("call MainScreenController.OnRedoButtonPressed", "wait");
            Assert.Equal(2.5f, Corners()[2].x, 3);
        }

        [Fact]
        public void ACornerAddedOnAClickedWallCanBeRemovedAndTheRemovalUndone()
        {
            Editing.Open2D(Editing.Seed());

            // A click on the wall along z = 1.5 selects it (highlighted) and offers a new corner there.
            Editing.Click2D(new Vector3(0.5f, 0, 1.55f));
            var wall = MeshCreator.instance.backWalls[1];
            Assert.Equal("BackWall1\n", Editing.Run("get UIWallEditorFloating.wall"));
            Assert.Equal("Selected Wall", wall.GetComponent<MeshRenderer>().material.name);
            Editing.Run("call UIWallEditorFloating.CreatePoint", "wait");
            Assert.Equal(5, Corners().Length);
            Assert.Equal(new Vector3(0.5f, 0, 1.55f), Corners()[2], Editing.Near);
            Assert.Equal(5, UIRoomEditor.instance.followPoints.Count);
            Assert.Equal(new[] { "3.00", "2.50", "1.50", "3.00", "4.00" }, Editing.WallLabels());

            // The new corner's marker is clicked, then its delete option.
            UIRoomEditor.instance.followPoints[2].OnPointerClick(null);
            Assert.Equal("2\n", Editing.Run("get UIDeletePoint.id"));
            Editing.Run("call UIDeletePoint.RemoveWallPoint", "wait");
            Assert.Equal(new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) }, Corners(), Editing.Near);
            Assert.Equal(4, UIRoomEditor.instance.followPoints.Count);

            Editing.Run("call MainScreenController.OnUndoButtonPressed", "wait");
            Assert.Equal(new Vector3(0.5f, 0, 1.55f), Corners()[2], Editing.Near);
            Assert.Equal(5, UIRoomEditor.instance.followPoints.Count);
            Assert.Equal(new[] { "3.00", "2.50", "1.50", "3.00", "4.00" }, Editing.WallLabels());
        }

        /// <summary>Ctrl+Z undoes the editor's own history while it is open, not the room's.</summary>
        [Fact]
        public void CtrlZInTheEditorUndoesTheEditorsHistoryOnly()
        {
            Editing.Open(Editing.Seed());
            Editing.SelectDrawing();
            Editing.Run("call UIDrawingFloatingOptions.OnButtonReturnItemPressed", "wait");
            Editing.Run("call UIViews.SetOrthoView");
            Assert.True(Editing.WaitFor("RoomEdit2D"));
            Editing.Run("wait");
            Editing.DragCorner(0, new Vector3(-2.5f, 0, -1.5f));

            InputSimulation.SetKey(KeyCode.LeftControl, true);
            Editing.Run("key Z", "wait");
            InputSimulation.SetKey(KeyCode.LeftControl, false);

            Assert.Equal(new Vector3(-2, 0, -1.5f), Corners()[0], Editing.Near);
            Assert.Equal(0, UndoRedoSystemRoomEditor.Instance.currentCommandIndex);
            Assert.Equal(1, UndoRedoSystem.Instance.currentCommandIndex);
            Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
        }
    }
}
