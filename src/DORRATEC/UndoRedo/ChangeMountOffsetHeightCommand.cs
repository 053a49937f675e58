using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes changing a drawing's mount offset height undoable. Execute and Undo run the same three
    /// steps with the new or the previous height. They set it on the main product, move the drawing
    /// vertically to match, then push the drawing's state to SpecSceneManager.
    /// </summary>
    public class ChangeMountOffsetHeightCommand : Command
    {
        public DrawingObject drawing;

        public string drawingID;
        public string instanceID;
        public OffsetHeight offsetHeight;
        public OffsetHeight previousOffsetHeight;

        public override void Execute()
        {
            // The drawing is looked up by its ids only when no reference is held. If the lookup
            // fails or the drawing has no main product, the call does nothing.
            if (drawing == null)
            {
                drawing = SpecSceneManager.Instance.GetDrawingInstance(drawingID, instanceID);
            }

            if (drawing != null && drawing.mainProduct != null)
            {
                drawing.mainProduct.SetCurrentOffsetHeight(offsetHeight);
                DrawingPlacer.Instance.MoveDrawingByVerticalOffset(drawing, offsetHeight);
                SpecSceneManager.Instance.UpdateDrawingInstance(drawing, true);
            }
        }

        public override void Undo()
        {
            if (drawing == null)
            {
                drawing = SpecSceneManager.Instance.GetDrawingInstance(drawingID, instanceID);
            }

            if (drawing != null && drawing.mainProduct != null)
            {
                drawing.mainProduct.SetCurrentOffsetHeight(previousOffsetHeight);
                DrawingPlacer.Instance.MoveDrawingByVerticalOffset(drawing, previousOffsetHeight);
                SpecSceneManager.Instance.UpdateDrawingInstance(drawing, true);
            }
        }
    }
}
