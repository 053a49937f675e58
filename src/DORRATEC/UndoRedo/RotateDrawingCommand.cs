using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes rotating a drawing undoable. Execute sets its Euler angles to rotation and Undo sets
    /// them to previousRotation, looking up the drawing by id when no reference is held. Each then
    /// passes the drawing to SpecSceneManager.UpdateDrawingInstance; position is left untouched.
    /// </summary>
    public class RotateDrawingCommand : Command
    {
        public DrawingObject drawingObject;

        public string drawingId;
        public string drawingInstanceId;
        public Vector3 rotation;
        public Vector3 previousRotation;

        public override void Execute()
        {
            if (drawingObject == null)
            {
                drawingObject = SpecSceneManager.Instance.GetDrawingInstance(drawingId, drawingInstanceId);
            }

            // All three Euler angles are assigned at once, replacing the current rotation rather
            // than adding to it.
            drawingObject.transform.eulerAngles = rotation;
            SpecSceneManager.Instance.UpdateDrawingInstance(drawingObject, true);
        }

        public override void Undo()
        {
            if (drawingObject == null)
            {
                drawingObject = SpecSceneManager.Instance.GetDrawingInstance(drawingId, drawingInstanceId);
            }

            drawingObject.transform.eulerAngles = previousRotation;
            SpecSceneManager.Instance.UpdateDrawingInstance(drawingObject, true);
        }
    }
}
