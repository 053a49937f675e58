using System.Collections.Generic;
using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes clearing every drawing in the scene undoable. Execute asks SpecSceneManager to remove
    /// all drawings. Undo rebuilds each one from the saved models in drawingsInstancesRemoved,
    /// which whoever creates the command must fill before it runs.
    /// </summary>
    public class RemoveAllDrawingsCommand : Command
    {
        public List<SpecSceneModel.DrawingInstanceModel> drawingsInstancesRemoved;

        public override void Execute()
        {
            SpecSceneManager.Instance.RemoveAllDrawings();
        }

        public override void Undo()
        {
            // Each drawing comes back as a new instance built from its saved id, pose, offset
            // height and offline data, not as the removed object.
            foreach (SpecSceneModel.DrawingInstanceModel drawing in drawingsInstancesRemoved)
            {
                SpecSceneManager.Instance.AddNewDrawingInstance(
                    drawing.drawingId,
                    drawing.drawingInstanceId,
                    drawing.drawingPosition,
                    drawing.drawingRotation,
                    drawing.mainProductOffsetHeight,
                    drawing.mainProductOffsetHeightName, 
                    drawing.isOfflineDrawing, 
                    drawing.offlineProductName);
            }
        }
    }
}
