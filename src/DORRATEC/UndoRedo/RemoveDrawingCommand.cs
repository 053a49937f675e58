using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes removing a drawing undoable, the mirror of AddDrawingCommand. Execute removes the held
    /// object. Undo reinserts it with placement processing when a reference is held. Otherwise Undo
    /// builds a new instance from the stored ids, pose, offset height and offline data, and keeps
    /// it for the next Execute.
    /// </summary>
    public class RemoveDrawingCommand : Command
    {
        public DrawingObject drawingObject;

        public string drawingId;
        public string drawingInstanceId;
        public Vector3 position;
        public Vector3 rotation;
        public OffsetHeight offsetHeight;
        public bool IsOfflineDrawing;
        public string offlineProductName;

        public override void Execute()
        {
            SpecSceneManager.Instance.RemoveDrawing(drawingObject);
        }

        public override void Undo()
        {
            if (drawingObject != null)
            {
                SpecSceneManager.Instance.Add(drawingObject, useDefaultOffset: false, processPlacement: true);
                return;
            }

            drawingObject = SpecSceneManager.Instance.AddNewDrawingInstance(
                drawingId,
                drawingInstanceId,
                position,
                rotation,
                offsetHeight,
                offsetHeight.heightName,
                IsOfflineDrawing,
                offlineProductName);
        }
    }
}
