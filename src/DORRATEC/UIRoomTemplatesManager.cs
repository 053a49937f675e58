/*
 * Builds and maintains the room-template picker. It creates one prefab entry for each room
 * definition held by RoomManager.Instance. Spec rooms always get entries, and project rooms get
 * them only when the current spec has a nonzero project id. The created controllers are kept in
 * two lists, and clearing, selection highlighting and icon capture all work from those lists. Each
 * entry gets a back reference to this manager, its room definition and its id, and selection is
 * then matched by id or by list position. Guests cannot create new rooms and are shown the login
 * popup instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DORRATEC
{
    public class UIRoomTemplatesManager : MonoBehaviour
    {
        public Transform specRoomTemplatesContainer;
        public Transform projectRoomTemplatesContainer;
        public GameObject projectRoomTemplatesHolder;
        public GameObject roomTemplateUIPrefab;
        public RoomManager roomManager;
        /// <summary>
        /// Controllers created by the last population; they are destroyed and the list is emptied
        /// before each rebuild.
        /// </summary>
        public List<UIRoomTemplate> specRoomTemplateUIObjects = new List<UIRoomTemplate>();
        public List<UIRoomTemplate> projectRoomTemplateUIObjects = new List<UIRoomTemplate>();
        public UIRoomEditor roomEditor;
        /// <summary>
        /// Room id of the last selection, written by either SetSelected overload.
        /// </summary>
        public string selectedTemplate = "";
        /// <summary>
        /// Edge length in pixels of the square render textures used when capturing template icons.
        /// </summary>
        int roomTemplateIconTextureSize = 512;

        /// <summary>
        /// Rebuilds both template lists from scratch, then highlights the entry whose id equals the
        /// current room definition's id. Calling it repeatedly does not duplicate entries, because
        /// the old ones are destroyed first.
        /// </summary>
        public void PopulateContainerWithRoomTemplates()
        {
            //Clear the container of all rooms
            ClearRoomTemplateContainers();

            //Populate spec rooms container
            foreach (RoomDefinition roomDef in RoomManager.Instance.specRoomDefinitions)
            {
                // Created as a child of the spec container, so that container controls its
                // placement.
                GameObject uiRoomTemplate = Instantiate(roomTemplateUIPrefab, specRoomTemplatesContainer);
                UIRoomTemplate uiRoomTemplateController = uiRoomTemplate.GetComponent<UIRoomTemplate>();
                uiRoomTemplateController.roomTemplatesManager = this;

                // The instance name joins the prefab and room names, e.g. prefab "RoomTemplate"
                // and room "Kitchen" give "RoomTemplate_Kitchen".
                uiRoomTemplate.name = roomTemplateUIPrefab.name + "_" + roomDef.roomName;
                uiRoomTemplateController.roomTemplateTitle.text = roomDef.roomName;
                uiRoomTemplateController.roomTemplateIcon.sprite = roomDef.icon;
                uiRoomTemplateController.roomTemplateSubtitle.text = "";

                uiRoomTemplateController.roomDefintion = roomDef;
                uiRoomTemplateController.id = roomDef.roomId;
                specRoomTemplateUIObjects.Add(uiRoomTemplateController);
            }

            //Project Rooms
            if (SpecBuilder.Instance.currentSpec.projectId != 0)
            {
                // The project section is shown only when the spec belongs to a project (projectId
                // not 0); otherwise it is hidden and no project entries are made.
                projectRoomTemplatesHolder.SetActive(true);
                //Populate project rooms container
                foreach (RoomDefinition roomDef in RoomManager.Instance.projectRoomDefinitions)
                {
                    GameObject uiRoomTemplate = Instantiate(roomTemplateUIPrefab, projectRoomTemplatesContainer);
                    UIRoomTemplate uiRoomTemplateController = uiRoomTemplate.GetComponent<UIRoomTemplate>();

                    // Project entries get no delete button when ProjectConfigManager has no
                    // project id configured.
                    if (string.IsNullOrEmpty(ProjectConfigManager.Instance.GetProjectId()))
                    {
                        uiRoomTemplateController.deleteButton.SetActive(false);
                    }

                    uiRoomTemplateController.roomTemplatesManager = this;

                    uiRoomTemplate.name = roomTemplateUIPrefab.name + "_" + roomDef.roomName;
                    uiRoomTemplateController.roomTemplateTitle.text = roomDef.roomName;
                    uiRoomTemplateController.roomTemplateIcon.sprite = roomDef.icon;
                    uiRoomTemplateController.roomTemplateSubtitle.text = "";

                    uiRoomTemplateController.roomDefintion = roomDef;
                    uiRoomTemplateController.id = roomDef.roomId;
                    projectRoomTemplateUIObjects.Add(uiRoomTemplateController);
                }
            }
            else
                projectRoomTemplatesHolder.SetActive(false);

            //Set the selected room to the currently active room
            UIManager.Instance.uIRoomTemplatesManager.SetSelected(RoomManager.Instance.currentRoomDefinition.roomId);
        }

        /// <summary>
        /// Destroys the GameObject of every tracked entry and empties both lists; children of the
        /// containers that are not in the lists stay. Destroy takes effect at the end of the frame,
        /// but the lists are cleared at once so they never point at dying entries.
        /// </summary>
        public void ClearRoomTemplateContainers()
        {
            for (int i = 0; i < specRoomTemplateUIObjects.Count; i++)
            {
                Destroy(specRoomTemplateUIObjects[i].gameObject);
            }
            specRoomTemplateUIObjects.Clear();

            for (int i = 0; i < projectRoomTemplateUIObjects.Count; i++)
            {
                Destroy(projectRoomTemplateUIObjects[i].gameObject);
            }
            projectRoomTemplateUIObjects.Clear();
        }

        /// <summary>
        /// Makes the main camera background fully transparent, then loads each spec template into
        /// the room and renders the camera into a new square RenderTexture. The original alpha is
        /// saved first and restored after the loop, so the normal view keeps its background.
        /// </summary>
        private void CaptureAndUpdateRoomTemplatesIcons()
        {
            float backgroundColorAlpha = roomManager.mainCamera.backgroundColor.a;
            roomManager.mainCamera.backgroundColor = new Color(roomManager.mainCamera.backgroundColor.r, roomManager.mainCamera.backgroundColor.g, roomManager.mainCamera.backgroundColor.b, 0);

            for (int i = 0; i < specRoomTemplateUIObjects.Count; i++)
            {
                Debug.Log("<size=20><color=red> run Execute </color></size>");
                //Create Icon screen shoots
                RenderTexture roomTemplateRenderTexture = new RenderTexture(roomTemplateIconTextureSize, roomTemplateIconTextureSize, 32);
                roomManager.SetCurrentRoomTemplate(specRoomTemplateUIObjects[i].roomDefintion, true);
                roomManager.mainCamera.targetTexture = roomTemplateRenderTexture;
                roomManager.mainCamera.Render();
            }

            roomManager.mainCamera.backgroundColor = new Color(roomManager.mainCamera.backgroundColor.r, roomManager.mainCamera.backgroundColor.g, roomManager.mainCamera.backgroundColor.b, backgroundColorAlpha);

            Camera.main.targetTexture = null;
        }

        public void EditRoom(RoomDefinition roomDef)
        {
            roomEditor.Init();
        }

        /// <summary>
        /// Index-based selection. selectedTemplate takes the room id of the spec entry at that
        /// index, and an index outside the spec list throws. In each list the entry at the same
        /// position is highlighted, e.g. index 1 highlights the second spec entry and the second
        /// project entry.
        /// </summary>
        public void SetSelected(int selectedRoomTemplate)
        {
            selectedTemplate = specRoomTemplateUIObjects[selectedRoomTemplate].roomDefintion.roomId;
            for (int i = 0; i < specRoomTemplateUIObjects.Count; i++)
            {
                specRoomTemplateUIObjects[i].UpdateUIAppearance(selectedRoomTemplate == i);
            }

            for (int i = 0; i < projectRoomTemplateUIObjects.Count; i++)
            {
                projectRoomTemplateUIObjects[i].UpdateUIAppearance(selectedRoomTemplate == i);
            }
        }

        /// <summary>
        /// Id-based selection. In both lists an entry is highlighted exactly when its id equals the
        /// given id under ordinal comparison, and all other entries are reset. An id that matches
        /// nothing leaves no entry highlighted.
        /// </summary>
        public void SetSelected(string selectedRoomTemplateId)
        {
            selectedTemplate = selectedRoomTemplateId;
            for (int i = 0; i < specRoomTemplateUIObjects.Count; i++)
            {
                specRoomTemplateUIObjects[i].UpdateUIAppearance(string.Equals(selectedRoomTemplateId, specRoomTemplateUIObjects[i].id));
            }

            for (int i = 0; i < projectRoomTemplateUIObjects.Count; i++)
            {
                projectRoomTemplateUIObjects[i].UpdateUIAppearance(string.Equals(selectedRoomTemplateId, projectRoomTemplateUIObjects[i].id));
            }
        }

        /// <summary>
        /// Guests get the login popup and no room definition is created.
        /// </summary>
        public void OnCreateNewRoomButton()
        {
            if (DorratecApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
                return;
            }

            RoomManager.Instance.CreateNewRoomDefinition();
        }
    }
}
