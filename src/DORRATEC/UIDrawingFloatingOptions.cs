/*
 * Floating options panel for a placed drawing: it follows the drawing on screen, shows its name
 * and offers edit, remove and clone actions. SetTargetDrawing caches the drawing id and instance
 * id. Edit and remove act on whatever DrawingPlacer reports as selected. Clone uses the cached id
 * to build a new drawing that copies the selected one's rotation and offset height.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace DORRATEC
{
    public class UIDrawingFloatingOptions : MonoBehaviour
    {
        UIFollowTransform uiFollow;

        public string drawingId;
        public string drawingInstanceId;
        public TextMeshProUGUI drawingName;
        public GameObject mountOptions;
        public Button editBtn;

        private void Awake()
        {
            GetReferences();
        }

        private void GetReferences()
        {
            if (uiFollow == null) { uiFollow = GetComponent<UIFollowTransform>(); }
        }

        public void Show(bool show)
        {
            this.gameObject.SetActive(show);
        }

        public void SetTargetDrawing(DrawingObject targetDrawing)
        {
            // Repeated here so uiFollow is looked up even if this runs before Awake.
            GetReferences();
            if (targetDrawing != null)
            {
                drawingId = targetDrawing.drawing.id;
                drawingInstanceId = targetDrawing.drawingObjectInstanceId;
                drawingName.text = targetDrawing.drawing.name;
                editBtn.interactable = !targetDrawing.IsOfflineDrawing;
                uiFollow.SetTargetTransform(targetDrawing.transform);
            }
            else
            {
                // With a null drawing the ids and name are cleared, but editBtn and the follow
                // target keep their last values.
                drawingId = string.Empty;
                drawingInstanceId = string.Empty;
                drawingName.text = string.Empty;
            }
        }

        public async void ObButtonEditPressed(){
            DrawingObject selectedDrawing = DrawingPlacer.Instance.GetSelectedDrawing();
            if(selectedDrawing != null)
            {
                StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeDrawingEditor);
                DrawingEditorManager.Instance.SetDrawing(selectedDrawing.drawing);
            }
        }

        public void OnButtonReturnItemPressed(){
            Debug.Log("Return item: drawing: " + drawingId + ", instanceId: " + drawingInstanceId);
            DrawingObject selectedDrawing = DrawingPlacer.Instance.GetSelectedDrawing();

            if (selectedDrawing != null)
            {
                // Removal goes through the undo system so the action can be undone.
                DORRATEC.UndoRedo.UndoRedoSystem.Instance.ExecuteRemoveDrawingCommand(selectedDrawing);
            }
            else
            {
                Debug.Log("No drawing is currently selected");
            }

            // The panel hides whether or not a drawing was removed.
            Show(false);
        }

        public void OnButtonCloneItemPressed(){
            Debug.Log("Clone item: drawing " + drawingId);
            // The cached drawingId gates cloning, yet the source drawing is read from
            // DrawingPlacer's current selection.
            if(!string.IsNullOrEmpty(drawingId)){
                DrawingObject selectedDrawing = DrawingPlacer.Instance.GetSelectedDrawing();
                // The offset height is captured before building the clone, then applied to both
                // the clone's main product and its vertical position.
                OffsetHeight previousOffsetHeight = selectedDrawing.mainProduct.currentOffsetHeight;
                DrawingObject clonedDrawing = SpecBuilder.Instance.BuildDrawing(drawingId, null, selectedDrawing.IsOfflineDrawing, selectedDrawing.offlineProductName);
                clonedDrawing.gameObject.transform.eulerAngles = selectedDrawing.transform.eulerAngles;
                clonedDrawing.mainProduct.SetCurrentOffsetHeight(previousOffsetHeight);
                DrawingPlacer.Instance.MoveDrawingByVerticalOffset(clonedDrawing, previousOffsetHeight);
                
                // The clone is registered with the scene manager before it is picked up for
                // placement.
                SpecSceneManager.Instance.UpdateDrawingInstance(clonedDrawing, true);
                
                DrawingPlacer.Instance.PickAndMoveNewDrawing(clonedDrawing.gameObject, false);
            }
            else
            {
                Debug.LogWarning("Can't clone drawing with empty drawing id");
            }
        }
    }
}
