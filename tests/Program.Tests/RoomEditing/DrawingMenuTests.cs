using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The floating menu of a placed drawing (UIDrawingFloatingOptions), shown over the drawing a
    /// click selects: edit, clone (held, then placed with a click); no edit for a generic product.
    /// </summary>
    public class DrawingMenuTests
    {
        static SpecSceneManager Scene => SpecSceneManager.Instance;

        [Fact]
        public void EditOpensTheDrawingEditorOnTheSelectedDrawing()
        {
            var spec = Editing.Seed();
            Editing.Open(spec);
            Editing.SelectDrawing();
            TestHost.Run("press ObButtonEditPressed");
            Assert.True(TestHost.WaitFor("DrawingEditor"));
            Assert.Equal(spec.DrawingId, DrawingEditorManager.Instance.CurrentDrawing.drawing.id);
        }

        [Fact]
        public void ACloneIsHeldWithTheSameTurnAndHeightAndPlacedWithAClick()
        {
            var spec = Editing.Seed();
            Editing.Open(spec);
            var drawing = Editing.SelectDrawing();

            TestHost.Run("press OnButtonCloneItemPressed", "wait");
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
