using UnityEngine;
using UnityEngine.UI;
using DORRATEC.UndoRedo;

namespace DORRATEC
{
    /// <summary>
    /// On-screen button for deleting one wall point in the room editor.
    /// </summary>
    public class UIDeletePoint : MonoBehaviour
    {
        public int id;

        /// <summary>
        /// Set point type for button and position of the overlay icon
        /// </summary>
        /// <param name="pointID">Index of point in the PointsList of RoomEditMain</param>
        /// <param name="img">Deprecated</param>
        public void SetPoint(int pointID, Image img, Vector3 pos)
        {
            DeselectPoint();
            id = pointID;
            transform.position = pos;
        }

        /// <summary>
        /// Deprecated
        /// </summary>
        public void ResetColor()
        {
        }

        public void DeselectPoint()
        {
            // Deselecting moves the icon far off-screen instead of deactivating the object.
            transform.position = new Vector3(-1000, -1000, 0);
        }

        /// <summary>
        /// Removes this wall point through the room editor's undo/redo system.
        /// </summary>
        public void RemoveWallPoint()
        {
            // The removal goes through the undo system, so it can be undone.
            UndoRedoSystemRoomEditor.Instance.ExecuteRemoveWallMarkerCommand(id);
        }
    }
}
