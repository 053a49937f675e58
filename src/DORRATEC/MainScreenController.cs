/*
 * Handles the main editing screen's buttons and reaches the rest of the application through shared
 * singletons such as the UI, scene, state and connectivity managers. A remote save checks
 * connectivity, then asks for confirmation through the shared warning popup, subscribing to its
 * continue and closed events and removing both subscriptions when it closes. Undo and redo go to
 * the room editor's history during 2D room editing and to the general history otherwise.
 * Screenshots start coroutines on the screen shooter and record an analytics event. The left menu
 * slides in and out with DOTween, and its toggle button stays non-interactable until the slide
 * completes.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC.UndoRedo;
using LocalizedString = I2.Loc.LocalizedString;

namespace DORRATEC
{
    public class MainScreenController : MonoBehaviour
    {
        public CameraManager cameraManager;
        public ScreenShooter screenShooter;
        public GameObject screenShotEffect;

        private readonly float leftMenuShowHideAnimationDuration = 0.5f;
        public RectTransform leftMenu;
        public UIButtonShowHideMenu buttonShowHideMenu;
        /// <summary>
        /// Anchored x captured in Awake as the shown position. Showing slides back to it, and the
        /// hidden position is derived from it.
        /// </summary>
        private float leftMenuInitialPosX;
        public UISaveEffects specSaveEffects;

        private readonly LocalizedString savingSpec = "Saving Spec Remotely";
        private readonly LocalizedString overwriteWarning = "This will overwrite this specs version on the cloud. Do you wish to continue?";
        private readonly LocalizedString continueOption = "CONTINUE";

        public FullRoomCapture fullRoomCapture;

        #region singleton

        private static MainScreenController instance;
        /// <summary>
        /// Found with FindObjectOfType on first access and cached. The getter returns null while no
        /// instance exists in the scene.
        /// </summary>
        public static MainScreenController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<MainScreenController>();
                }
                return instance;
            }
        }
        #endregion

        void Awake()
        {
            // Must run before any show or hide, because both slide targets derive from this value.
            leftMenuInitialPosX = leftMenu.anchoredPosition.x;
        }

        #region button methods
        public void OnVRModeButtonPressed()
        {
            cameraManager.ToggleVRMode();
        }

        public void OnExitButtonPressed()
        {
            Application.Quit();
        }

        public void OnSaveSpecRemotelyButtonPressed()
        {
            ConnectivityChecker.Instance.CheckInternetConnection();
            if (!ConnectivityChecker.Instance.isConnected)
                return;

            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            UIManager.Instance.warningPopUp.Init(
                savingSpec,
                overwriteWarning,
                continueOption,
                false
            );
            // Both handlers are added on every press. Removal depends on the popup raising its
            // closed event, which calls UnsubscribeSaveSpec, so a later press does not stack a
            // second continue handler.
            UIManager.Instance.warningPopUp.OnWarningWindowContinue += OnSaveSpecRemotelyConfirm;
            UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribeSaveSpec;
        }

        private void UnsubscribeSaveSpec()
        {
            UIManager.Instance.warningPopUp.OnWarningWindowContinue -= OnSaveSpecRemotelyConfirm;
            UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribeSaveSpec;
        }

        /// <summary>
        /// The connection is checked again because time can pass between opening the popup and
        /// pressing continue. The save effect plays only when SaveSpecSceneRemotely reports true.
        /// </summary>
        private async void OnSaveSpecRemotelyConfirm()
        {
            ConnectivityChecker.Instance.CheckInternetConnection();
            if (!ConnectivityChecker.Instance.isConnected)
                return;

            if ((await SpecSceneManager.Instance.SaveSpecSceneRemotely()))
            {
                specSaveEffects.SaveEffect();
            }
        }

        public async void OnSaveAndExitButtonPressed()
        {
            // Unlike the confirmed save, this path does no connectivity check or popup. It quits
            // once the save task completes, whatever the save returns.
            await SpecSceneManager.Instance.SaveSpecSceneRemotely();
            OnExitButtonPressed();
        }

        public async void OnSyncSpecDORRATECConfigButtonPressed()
        {
            ConnectivityChecker.Instance.CheckInternetConnection();
            if (!ConnectivityChecker.Instance.isConnected)
                return;

            // The loading panel stays up across the sync call and the awaited thumbnail creation,
            // and is hidden only after the thumbnails finish.
            UIManager.Instance.syncLoadingPanel.SetActive(true);
            SpecSceneManager.Instance.SyncSpecSceneWithTheRemoteDORRATECConfig();
            UIManager.Instance.ShowSyncPanel(false);
            await RoomManager.Instance.CreateThumbnails();
            UIManager.Instance.syncLoadingPanel.SetActive(false);
        }

        public void OnDashboardButtonPressed()
        {
            StateManager.Instance.EnterStateTrigger(DORRATECState.SpecSelection);
        }

        public void OnUndoButtonPressed()
        {
            // In 2D room editing the room editor keeps its own history, so undo and redo must
            // target it there rather than the general scene history.
            if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
                UndoRedoSystemRoomEditor.Instance.UndoCommand();
            else
                UndoRedoSystem.Instance.UndoCommand();
        }

        public void OnRedoButtonPressed()
        {
            if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
                UndoRedoSystemRoomEditor.Instance.ExecuteCommand();
            else
                UndoRedoSystem.Instance.ExecuteCommand();
        }

        public void OnTakeScreenshotButtonPressedHD()
        {
            screenShotEffect.SetActive(true);
            bool isFullScreen = true;
            // The HD shot passes width 3840 with the full-screen flag set; the standard shot
            // passes 1920 with it cleared.
            StartCoroutine(screenShooter.TakeScreenshotByCamera(3840, isFullScreen));
            AnalyticsManager.instance.recordEvent("4k_Screenshot");
        }

        public void OnTakeScreenshotButtonPressed()
        {
            screenShotEffect.SetActive(true);
            bool isFullScreen = false;
            StartCoroutine(screenShooter.TakeScreenshotByCamera(1920, isFullScreen));
            AnalyticsManager.instance.recordEvent("Standard_Screenshot");
        }

        public void FullRoomCapture()
        {
            print("Doing a 360 photo");
            screenShotEffect.SetActive(true);
            fullRoomCapture.Take360ScreenShootOfRoom();
            // The 360 capture is triggered first, and its texture is then fetched and handed to
            // the processing coroutine.
            StartCoroutine(screenShooter.ProcessPanoShoot(fullRoomCapture.Get360AsTexture()));
            AnalyticsManager.instance.recordEvent("360_screenshot");
        }

        public void OnEraseButtonPressed()
        {
            // Nothing is queued when the scene has no drawings, so no empty command enters the
            // undo history.
            if (SpecSceneManager.Instance.drawingsInScene.Count > 0)
            {
                UndoRedoSystem.Instance.ExecuteRemoveAllDrawingsCommand();
            }
        }

        public void OnShowHideLeftMenuButtonPressed()
        {
            //Disable Input To Interact Button
            buttonShowHideMenu.Enable(false);
            // A positive anchored x means the menu is shown. Hiding slides it to minus the initial
            // x plus the toggle button's x: an initial x of 200 and a button x of 30 give -170.
            if(leftMenu.anchoredPosition.x> 0)
            {
                DrawingEditorManager.Instance.drawingEditorCamera.LeftPannelChange(true);
                // Product detail cards are closed before the menu slides away.
                UIManager.Instance.ShowProductDetailCard(false, null);
                UIManager.Instance.ShowOfflineProductDetailCard(false, null);
                leftMenu.DOAnchorPosX(-leftMenuInitialPosX + buttonShowHideMenu.GetComponent<RectTransform>().anchoredPosition.x,
                    leftMenuShowHideAnimationDuration).SetEase(Ease.OutSine).OnComplete(OnLeftMenuHideComplete);
            }
            else
            {
                DrawingEditorManager.Instance.drawingEditorCamera.LeftPannelChange(false); 
                leftMenu.DOAnchorPosX(leftMenuInitialPosX, leftMenuShowHideAnimationDuration).SetEase(Ease.InOutSine).OnComplete(OnLeftMenuShowComplete);
            }
        }

        private void OnLeftMenuHideComplete()
        {
            buttonShowHideMenu.ShowRightArrow();
            buttonShowHideMenu.Enable(true);
        }

        private void OnLeftMenuShowComplete()
        {
            buttonShowHideMenu.ShowLeftArrow();
            buttonShowHideMenu.Enable(true);
        }

        public void SetUpFirstPersonViewUI()
        {
            // buttonShowHideMenu.enabled is the component's own enabled flag, not the interactable
            // state that Enable sets. The slide runs only when the menu is shown.
            if (buttonShowHideMenu.enabled && leftMenu.anchoredPosition.x>0)
            {
                OnShowHideLeftMenuButtonPressed();
            }
        }

        public void SetUpSceneViewUI()
        {
            // x <= 0 is the hidden case, the complement of the toggle's test, so the menu is slid
            // back in.
            if (buttonShowHideMenu.enabled && leftMenu.anchoredPosition.x <= 0)
            {
                OnShowHideLeftMenuButtonPressed();
            }
            Debug.Log("Exit FirstPersonView");
        }
        #endregion
    }
}
