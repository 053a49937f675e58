using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes deleting a wall point undoable. Execute deletes point markerId, removing the wall
    /// scales beforehand and recreating them afterwards. Undo recreates the point at its saved
    /// world position and rebuilds the markers.
    /// </summary>
    public class RemoveWallMarkerCommand : Command
    {
        public int markerId;
        public Vector3 previousWorldPosition;
        public Transform wallTransform;

        public override void Execute()
        {
            UIRoomEditor.instance.RemoveWallScales();
            UIRoomEditor.instance.HideDeletePointOption();
            MeshCreator.instance.DeleteWallPoint(markerId);
            UIRoomEditor.instance.CreateWallScales();
        }
        public override void Undo()
        {
            if (wallTransform == null)
            {
                // Same wall choice as when the point was created: markerId 2 gives backWalls[1],
                // markerId 0 the last back wall.
                int index = markerId > 0 ? markerId - 1 : MeshCreator.instance.backWalls.Count - 1;
                wallTransform = MeshCreator.instance.backWalls[index].transform;
            }

            UIRoomEditor.instance.CreateWallPoint(previousWorldPosition, wallTransform, true, markerId);
            UIRoomEditor.instance.RemoveMarkers();
            UIRoomEditor.instance.CreateMarkers();
        }
    }
}
