/*
 * Represents one room template entry in the list. Guests get the login prompt; anyone else gets a
 * warning that loading overwrites unsaved changes, and continuing runs the template change as an
 * undoable command. Closing the warning removes both handlers. Hovering shows the delete button,
 * which deletes the room definition by id.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace DORRATEC
{
    public class UIRoomTemplate : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        public Image                roomTemplateIcon;
        public TextMeshProUGUI      roomTemplateTitle;
        public TextMeshProUGUI      roomTemplateSubtitle;
        public GameObject           selectionOverlay;
        public GameObject           deleteButton;

        /// <summary>
        /// The definition this entry loads; its room name also appears in the warning title.
        /// </summary>
        public RoomDefinition       roomDefintion;
        public RoomTemplate         roomTemplate;
        public UIRoomTemplatesManager roomTemplatesManager;
        /// <summary>
        /// Key used both for the template change command and for deletion.
        /// </summary>
        public string id;

        LocalizedString loadingTitle  = "Loading";
        LocalizedString loadingMessage = "Loading a room template will overwrite any unsaved changes made to the current room. Do you wish to continue?";
        LocalizedString continueString = "CONTINUE";

        public void RoomTemplateSelected()
        {
            // Guests get the login prompt and the warning popup never opens.
            if ( DorratecApplication.IsGuest ) {
                UIGuestLogin.Instance.InitPopUp();
                return;
            }

            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            // Both handlers are added before Init, and the closed handler takes them off again, so
            // a later popup does not run this template change.
            UIManager.Instance.warningPopUp.OnWarningWindowContinue     += ExecuteTemplateChange;           //subscribe end command to continue command
            UIManager.Instance.warningPopUp.OnWarningWindowClosed 	+= UnsubscribeCompleteNewDrawing;
            // The localized title is joined to the room name, giving the translated "Loading"
            // followed by the room name.
            UIManager.Instance.warningPopUp.Init(loadingTitle + " " + roomDefintion.roomName, loadingMessage, continueString, true);
        }

        public void ExecuteTemplateChange()
        {
            // Passes the new definition, the current one, the id and the selected template to the
            // undo system, so the change can be reverted.
            DORRATEC.UndoRedo.UndoRedoSystem.Instance.ExecuteChangeRoomTemplateCommand(roomDefintion, roomTemplatesManager.roomManager.currentRoomDefinition, id, roomTemplatesManager.selectedTemplate);
        }

        protected void UnsubscribeCompleteNewDrawing()
        {
            UIManager.Instance.warningPopUp.OnWarningWindowContinue 	-= ExecuteTemplateChange;
            UIManager.Instance.warningPopUp.OnWarningWindowClosed 	-= UnsubscribeCompleteNewDrawing;
        }

        public void EditRoom()
        {
            roomTemplatesManager.EditRoom(roomDefintion);
        }

        public void UpdateUIAppearance(bool isSelectedRoom)
        {
            selectionOverlay.SetActive(isSelectedRoom);
        }
        public void OnDeleteButton()
        {
            RoomManager.Instance.DeleteRoomDefinition(id);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The delete button is optional, so entries without one ignore hover.
            if (deleteButton != null)
            {
                deleteButton.SetActive(true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (deleteButton != null)
            {
                deleteButton.SetActive(false);
            }
        }




    }
}
