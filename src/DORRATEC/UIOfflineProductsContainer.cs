/*
 * Handles a click on an offline product card. It acts only in wall placement mode: it switches to
 * the 3D room edit state if needed, builds a drawing from the card's linked prefab name, gives it
 * the card's display name and passes it to the placer to be moved into place.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DORRATEC
{
    public class UIOfflineProductsContainer : MonoBehaviour
    {


        public void SelectedDrawingProductsContainer()
        {
            if (DrawingPlacer.Instance.placementMode == DrawingPlacer.PlacementMode.Wall)
            {
                // The state trigger fires only when not already in room edit, so a repeated click
                // does not enter the state again.
                if (!StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
                {
                    StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
                }

                UIProductDataController pdc = this.gameObject.GetComponent<UIProductDataController>();
                // The drawing is built from the stored prefab name and the card's display name
                // then replaces its name.
                DrawingObject DO = SpecBuilder.Instance.BuildOfflineDrawing(pdc.linkedPrefabName, null);
                DO.drawing.name = pdc.linkedPrefabDisplayName;
                DrawingPlacer.Instance.PickAndMoveNewDrawing(DO.gameObject, false);
            }
        }
    }
}
