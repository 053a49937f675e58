/*
 * Floating options panel for a clicked wall. SetPosition moves it to the mouse, stores the clicked
 * world point, adds a drag point, and swaps the wall to a highlight material while keeping the old
 * one, which DeselectWall and the next SetPosition restore.
 */
using System.Collections.Generic;
using UnityEngine;
using DORRATEC.UndoRedo;

namespace DORRATEC
{ 
    public class UIWallEditorFloating : MonoBehaviour
    {
        public Material selectedWallMaterial;

        public UIWallDivisionEditor wallDivisionEditor;

        [SerializeField]
        private List<UIFollowPoint> uiPoints = new List<UIFollowPoint>();

        private Vector3 wallPointPos;

        private Transform wall;

        private Material previousMaterial;

        public void SetPosition(Vector3 mousePos, Vector3 worldPos, Transform targetWall)
        {
            //if a wall is already selected, deselect it!
            if(wall != null)
            {
                wall.GetComponent<MeshRenderer>().material = previousMaterial;
            }

            transform.position = mousePos;
            wallPointPos = worldPos;
            wall = targetWall;

            UIRoomEditor.instance.CreateWallDragPoint(wall);

            //change color of wall to selected
            var meshRenderer = wall.GetComponent<MeshRenderer>();
            previousMaterial = meshRenderer.material;
            meshRenderer.material = selectedWallMaterial;
        }

        public void DeselectWall()
        {
            // Parks the panel far off-screen rather than disabling it.
            transform.position = new Vector3(-1000, -1000, 0);
            if(wall != null)
                wall.GetComponent<MeshRenderer>().material = previousMaterial;
            wall = null;
        }

        public void CreatePoint()
        {
            // Adds a marker at the point stored by SetPosition through the undo/redo system.
            UndoRedoSystemRoomEditor.Instance.ExecuteAddWallMarkerCommand(wallPointPos, wall);
        }


        public void OpenWallDivisionEditor(bool turnOn)
        {
            wallDivisionEditor.gameObject.SetActive(turnOn);
            wallDivisionEditor.SetWall(wall);
        }
    }
}
