using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes moving a drawing to a new position and rotation undoable. Both directions look up the
    /// drawing by id when no reference is held and write position and Euler angles straight to its
    /// transform. They then pass the drawing to SpecSceneManager.UpdateDrawingInstance so the
    /// stored scene data follows the transform.
    /// </summary>
    public class MoveDrawingCommand : Command
    {
        public DrawingObject drawingObject;

        public string drawingId;
        public string drawingInstanceId;
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 previousPosition;
        public Vector3 previousRotation;

        public override void Execute()
        {
            if (drawingObject == null)
            {
                drawingObject = SpecSceneManager.Instance.GetDrawingInstance(this.drawingId, this.drawingInstanceId);
            }

            // When no reference is held, the ids must name a drawing present in the scene, since
            // the lookup result is used directly.
            drawingObject.transform.position = position;
            drawingObject.transform.eulerAngles = rotation;
            SpecSceneManager.Instance.UpdateDrawingInstance(drawingObject, true);
        }

        public override void Undo()
        {
            if (drawingObject == null)
            {
                drawingObject = SpecSceneManager.Instance.GetDrawingInstance(this.drawingId, this.drawingInstanceId);
            }

            drawingObject.transform.position = previousPosition;
            drawingObject.transform.eulerAngles = previousRotation;
            SpecSceneManager.Instance.UpdateDrawingInstance(drawingObject, true);
        }
    }
}
