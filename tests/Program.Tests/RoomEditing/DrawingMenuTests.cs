using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The floating menu of a placed drawing (UIDrawingFloatingOptions): shown over the drawing a
    /// click selects; remove (undoable), clone (held, then placed with a click), edit.
    /// </summary>
    public class DrawingMenuTests
    {
        static SpecSceneManager Scene => SpecSceneManager.Instance;

        [Fact]
        public void RemoveTakesTheDrawingOutUndoablyAndEditOpensTheEditor()
        {
            var spec = Editing.Seed();
            Editing.Open(spec);
            var drawing = Editing.SelectDrawing();
            Assert.Equal("True\nSink wall\n" + spec.DrawingId + "\n1\n", Editing.Run("get UIDrawingFloatingOptions.gameObject.activeSelf",
                "get UIDrawingFloatingOptions.drawingName", "get UIDrawingFloatingOptions.drawingId", "get UIDrawingFloatingOptions.drawingInstanceId"));
            var menu = Object.FindObjectOfType<UIDrawingFloatingOptions>();
            Assert.Equal((Vector2)Camera.main.WorldToScreenPoint(drawing.transform.position), (Vector2)menu.transform.position);

            Editing.Run("call UIDrawingFloatingOptions.OnButtonReturnItemPressed", "wait");
            Assert.Empty(Scene.drawingsInScene);
            Assert.Empty(Scene.drawingsInstancesInScene);
            Assert.Equal("False\n", Editing.Run("get UIDrawingFloatingOptions.gameObject.activeSelf"));

            Editing.Run("call MainScreenController.OnUndoButtonPressed", "wait");
            var back = Assert.Single(Scene.drawingsInScene);
            Assert.Equal(new Vector3(0, 180, 0), back.transform.eulerAngles, Editing.Near);
            Assert.Single(Scene.drawingsInstancesInScene);

            Editing.SelectDrawing();
            Editing.Run("call UIDrawingFloatingOptions.ObButtonEditPressed");
            Assert.True(Editing.WaitFor("DrawingEditor"));
            Assert.Equal(spec.DrawingId, DrawingEditorManager.Instance.CurrentDrawing.drawing.id);
        }

        [Fact]
        public void ACloneIsHeldWithTheSameTurnAndHeightAndPlacedWithAClick()
        {
            var spec = Editing.Seed();
            Editing.Open(spec);
            var drawing = Editing.SelectDrawing();

            Editing.Run("call UIDrawingFloatingOptions.OnButtonCloneItemPressed", "wait");
            var clone = DrawingPlacer.Instance.GetSelectedDrawing();
            Assert.True(DrawingPlacer.movingObject);
            Assert.NotSame(drawing, clone);
            Assert.Equal(spec.DrawingId, clone.drawing.id);
            Assert.Equal(drawing.transform.eulerAngles, clone.transform.eulerAngles, Editing.Near);
            Assert.Equal(drawing.mainProduct.currentOffsetHeight.heightName, clone.mainProduct.currentOffsetHeight.heightName);

            // Over the sink wall, then a click there.
            Editing.Click3D(new Vector3(1.2f, 1.0f, 1.5f));
            Assert.False(DrawingPlacer.movingObject);
            Assert.Equal(2, Scene.drawingsInScene.Count);
            Assert.Equal(1.2f, clone.transform.position.x, 2);
            Assert.Equal(new[] { "1", clone.drawingObjectInstanceId }, Scene.drawingsInstancesInScene.Select(i => i.drawingInstanceId));
        }
    }
}
