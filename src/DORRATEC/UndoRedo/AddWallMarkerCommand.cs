/*
 * Makes inserting a wall point undoable. Execute places the point at the stored world position on
 * a back wall. Undo deletes point markerId and rebuilds the wall scales around that deletion.
 */
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    public class AddWallMarkerCommand : Command
    {
        public int markerId;
        public Vector3 newWorldPosition;
        public Transform wallTransform;

        public override void Execute()
        {
            if (wallTransform == null)
            {
                // markerId is one past the wall index, so markerId 3 picks backWalls[2]; markerId
                // 0 falls back to the last back wall.
                int index = markerId > 0 ? markerId - 1 : MeshCreator.instance.backWalls.Count - 1;
                wallTransform = MeshCreator.instance.backWalls[index].transform;
            }

            UIRoomEditor.instance.CreateWallPoint(newWorldPosition, wallTransform, false, 0);
        }

        public override void Undo()
        {
            UIRoomEditor.instance.RemoveWallScales();
            UIRoomEditor.instance.HideDeletePointOption();
            MeshCreator.instance.DeleteWallPoint(markerId);
            UIRoomEditor.instance.CreateWallScales();
        }
    }
}
