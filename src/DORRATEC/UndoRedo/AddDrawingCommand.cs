/*
 * Makes placing a drawing undoable. The first Execute builds a new drawing instance from the
 * stored ids, pose, offset height and offline flags, and keeps the returned object. Undo removes
 * that object. A later Execute (redo) re-adds the same object with placement processing instead of
 * building another one.
 */
using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    public class AddDrawingCommand : Command
    {
        public DrawingObject drawingObject;

        public string drawingId;
        public string drawingInstanceId;
        public Vector3 position;
        public Vector3 rotation;
        public OffsetHeight offsetHeight;
        public bool IsOfflineDrawing;
        public string offlineProductName;

        /// <summary>
        /// A non-null drawingObject means this command has run before, so the kept object is
        /// reinserted and the stored values are not used.
        /// </summary>
        public override void Execute()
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

        public override void Undo()
        {
            SpecSceneManager.Instance.RemoveDrawing(drawingObject);
        }
    }
}
