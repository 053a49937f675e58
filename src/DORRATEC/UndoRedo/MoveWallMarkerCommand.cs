using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes dragging a wall point in the 2D room editor undoable. Execute and Undo run the same
    /// sequence with the new or the previous values. They set the marker's UI position and world
    /// location, push the world location to MeshCreator, and rebuild the room and back wall
    /// colliders. They then refresh the wall scales, hide the point and wall options, and recreate
    /// the markers.
    /// </summary>
    public class MoveWallMarkerCommand : Command
    {
        public UIFollowPoint marker;
        public int markerId;
        public Vector3 newPosition;
        public Vector3 newWorldPosition;
        public Vector3 previousPosition;
        public Vector3 previousWorldPosition;

        public override void Execute()
        {
            // The marker is taken from followPoints by markerId on every call rather than from the
            // stored reference, since each run ends by removing and creating the markers again.
            marker = UIRoomEditor.instance.followPoints[markerId];

            marker.rt.position = newPosition;
            marker.worldLocation = newWorldPosition;

            // The mesh point is updated before CreateRoom, so the rebuild that follows sees the
            // new location.
            MeshCreator.instance.UpdateWallPointLocation(marker.id, marker.worldLocation);
            MeshCreator.instance.CreateRoom(false, false, false);
            MeshCreator.instance.BackWallColliders(true);

            UIRoomEditor.instance.RemoveWallScales();
            UIRoomEditor.instance.CreateWallScales();
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideWallOption();
            UIRoomEditor.instance.RemoveMarkers();
            UIRoomEditor.instance.CreateMarkers();
        }

        public override void Undo()
        {
            marker = UIRoomEditor.instance.followPoints[markerId];

            marker.rt.position = previousPosition;
            marker.worldLocation = previousWorldPosition;

            MeshCreator.instance.UpdateWallPointLocation(marker.id, marker.worldLocation);
            MeshCreator.instance.CreateRoom(false, false, false);
            MeshCreator.instance.BackWallColliders(true);

            UIRoomEditor.instance.RemoveWallScales();
            UIRoomEditor.instance.CreateWallScales();
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideWallOption();
            UIRoomEditor.instance.RemoveMarkers();
            UIRoomEditor.instance.CreateMarkers();
        }
    }
}
