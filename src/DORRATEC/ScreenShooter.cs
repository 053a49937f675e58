/*
 * Captures screenshots and hands them to an on-screen preview, local storage and a gallery upload.
 * ProcessPanoShoot takes a ready texture, while TakeScreenshotByCamera grabs either the whole
 * screen or a render of mainCamera alone. Both coroutines bracket the capture with
 * SetAppForScreenshot(true) and SetAppForScreenshot(false) and share the screenshotInProgress flag
 * so a second request exits at once. lastImageType is set by each capture before makeSSName and
 * UploadScreenshot read it, and UploadScreenshot resets it. screenshotsPath is only set in Start,
 * so local saves depend on Start having run.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using TMPro;
using I2.Loc;
using System;
using UnityEngine.Rendering;

namespace DORRATEC
{
    
    public class ScreenShooter : MonoBehaviour
    {
        /// <summary>
        /// Ends with a directory separator because file names are joined to it by plain string
        /// concatenation rather than Path.Combine.
        /// </summary>
        string screenshotsPath;
        public ImageGallery imageGallery;
        public SpecBuilder specBuilder;
        public ScreenshotEffectController effectController;

        public Camera mainCamera;
        Camera[] allEnabledCameras;

        [SerializeField] DorratecApplication dorratecApplication;

        /// <summary>
        /// Set while a capture runs and cleared at its end; both capture coroutines return
        /// immediately while it is true.
        /// </summary>
        bool screenshotInProgress;
        public Action OnRoomEdit2DScreenshotStart;
        public Action OnRoomEdit2DScreenshotEnd;

        /// <summary>
        /// Chooses the file name suffix in makeSSName and the type recorded in the gallery and
        /// spec.
        /// </summary>
        public DORRATECImageType lastImageType;

        LocalizedString savedAtPath = "Saved at {path}";
        LocalizedString addedToGallery = "Screenshot Added to Gallery";

        private static ScreenShooter instance;
        public static ScreenShooter Instance//!< ScreenShooter instance
        {
            get
            {
                // Searched for lazily on the first access while the cached field is null, so the
                // component must already be in the scene at that point.
                if (instance == null)
                {
                    instance = FindObjectOfType<ScreenShooter>();
                }

                return instance;
            }
        }

        private void Start()
        {
            screenshotsPath = Path.Combine(Application.persistentDataPath, "Screenshots" + Path.DirectorySeparatorChar);
            Utils.EnsureDirectoryExists(screenshotsPath);
        }

        /// <summary>
        /// Wraps the supplied texture in a sprite with a centre pivot at 100 pixels per unit and
        /// uploads it, without writing a file under screenshotsPath.
        /// </summary>
        public IEnumerator ProcessPanoShoot(Texture2D texture)
        {
            print("Taking screen shot");
            if (screenshotInProgress)
            {
                yield break;
            }

            // We should only read the screen buffer after rendering is complete;
            // so we wait until the end of the frame.
            yield return new WaitForEndOfFrame();

            screenshotInProgress = true;

            SetAppForScreenshot(true);

            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100f);

            effectController.img.sprite = sprite;
            effectController.path.text = "Saved at " + MainScreenController.Instance.fullRoomCapture.path;

            // Must be set before makeSSName runs so the generated name gets the _360 suffix.
            lastImageType = DORRATECImageType.pano;

            //Upload it
            UploadScreenshot(makeSSName(), texture, sprite);

            // Waits one frame before restoring interaction and quality settings.
            yield return null;
            SetAppForScreenshot(false);            

            screenshotInProgress = false;

            print("Process should be done");
        }

       

        public IEnumerator TakeScreenshotByCamera(int targetWidth, bool UHD = false)
        {
            if (screenshotInProgress)
            {
                yield break;
            }

            screenshotInProgress = true;

            // For example, targetWidth 1920 on a 1280x720 screen gives an aspect of about 1.778,
            // so targetHeight = (int)(1920 / 1.778) = 1080.
            float screenAspect = (float)Screen.width / (float)Screen.height;

            int targetHeight;


            if(!UHD)
            {
                targetHeight = (int)(targetWidth / screenAspect);
                lastImageType = DORRATECImageType.Standard;
            }
            else
            {
                // UHD fixes the height at 2160 while targetWidth is still used as passed.
                targetHeight = 2160;
                lastImageType = DORRATECImageType.UHD;
            }

            SetAppForScreenshot(true);

            Texture2D texture;
            // RoomEdit2D captures the full screen, and superSize 4 scales each dimension by four.
            // Other states render only mainCamera into a temporary HDR texture of targetWidth by
            // targetHeight.
            if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D)) // on new ss routine
            {
                OnRoomEdit2DScreenshotStart?.Invoke();

                // We should only read the screen buffer after rendering is complete;
                // so we wait until the end of the frame.
                yield return new WaitForEndOfFrame();

                if (!UHD)
                    texture = ScreenCapture.CaptureScreenshotAsTexture(); 
                else
                    texture = ScreenCapture.CaptureScreenshotAsTexture(superSize: 4);
            }
            else
            {
                // old routine
                RenderTexture screenshotRT = RenderTexture.GetTemporary(targetWidth, targetHeight, 0, RenderTextureFormat.DefaultHDR);                
                mainCamera.targetTexture = screenshotRT;

                // We should only read the screen buffer after rendering is complete;
                // so we wait until the end of the frame.
                yield return new WaitForEndOfFrame();

                texture = Utils.ToTexture2D(screenshotRT);
                // The camera is detached before the temporary texture is released so it stops
                // rendering into it.
                mainCamera.targetTexture = null;

                RenderTexture.ReleaseTemporary(screenshotRT);
            }                        

            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100f);

            effectController.img.sprite = sprite;

            string imageName = makeSSName();

            // Guests get no local file; their capture only goes to the gallery.
            if (!DorratecApplication.IsGuest)
            {
                string file = screenshotsPath + imageName;
                Utils.SaveTextureToFile(texture, file, Utils.DorratecSupportedImageFormat.PNG);

                Debug.Log($"Screenshot saved at { file}, {targetWidth} x {targetHeight}");

                effectController.path.text = "Saved at " + file;
            }
            else
            {
                effectController.path.text = "Screenshot Added to Gallery";
            }
            //Upload it
            UploadScreenshot(imageName, texture, sprite);

            yield return null;
            SetAppForScreenshot(false);
            OnRoomEdit2DScreenshotEnd?.Invoke();

            screenshotInProgress = false;
        }

        int previousQlevel;
        /// <summary>
        /// A true call blocks user interaction, stores the current quality level and switches to
        /// the level named "Screenshot"; a false call restores the stored level. Selections are
        /// cleared on both calls. Calling false without an earlier true restores level 0, the
        /// field's default.
        /// </summary>
        public void SetAppForScreenshot(bool happensBeforeScreenshot)
        {
            dorratecApplication.EnableUserInteraction(!happensBeforeScreenshot);
            DrawingPlacer.Instance.DeselectDrawing();
            DrawingPlacer.Instance.CancelProductPlacement();
            RoomManager.Instance.DeselectWall();
            
            if (happensBeforeScreenshot)
            {
                previousQlevel = QualitySettings.GetQualityLevel(); 
                Utils.SetQualityByName("Screenshot");
            }
            else
            {
                QualitySettings.SetQualityLevel(previousQlevel);                
            }
            Debug.Log("<color=green> Quality level set to <b>" + Utils.GetQualityName(QualitySettings.GetQualityLevel()) + "</b></color>");

        }


        /// <summary>
        /// A false call snapshots Camera.allCameras and disables every camera except mainCamera. A
        /// true call re-enables that same snapshot, so it needs an earlier false call to have
        /// filled the array.
        /// </summary>
        void EnableCameras(bool enable)
        {
            if (!enable)
                allEnabledCameras = Camera.allCameras;

            for (int i = 0; i < allEnabledCameras.Length; i++)
            {
                if (!allEnabledCameras[i].Equals(mainCamera))
                    allEnabledCameras[i].enabled = enable;
            }
        }         

        /// <summary>
        /// Date and time parts are not zero-padded, so 9:05:07 becomes "9.5.7". The suffix follows
        /// an extra underscore, so a Standard capture ends in "__SD", and an unmatched type leaves
        /// the name ending in "_".
        /// </summary>
        string makeSSName()
        {
            var prefix = WhiteLabelConfig.Title;

            string speedRenderingSuffix = string.Empty;
                                    
            DateTime localDate = DateTime.Now;
            if (specBuilder.currentSpec == null)           
            {
                Debug.LogWarning("No spec loaded");
            }
            var specName = specBuilder.currentSpec == null ? "" : specBuilder.currentSpec.name;

            if(lastImageType == DORRATECImageType.Standard)
                speedRenderingSuffix = "_SD";

            if (lastImageType == DORRATECImageType.UHD)
                speedRenderingSuffix = "_4K";

            if (lastImageType == DORRATECImageType.pano)
                speedRenderingSuffix = "_360";


            return $"{prefix}_sg_{localDate.Year}-{localDate.Month}-{localDate.Day}_at_{localDate.Hour}.{localDate.Minute}.{localDate.Second}_{speedRenderingSuffix}";
        }

        /// <summary>
        /// Called without awaiting, so the capture coroutine finishes before the upload completes.
        /// Guests use the image name as the id. Other users get the id from the remote service,
        /// which is then attached to the current spec before the image is added to the gallery.
        /// </summary>
        async void UploadScreenshot(string imageName, Texture2D imgTex, Sprite imgSpr)
        {
            string id;
            DORRATECImageType imageType = lastImageType;
            // Resets to Standard before any await, so a capture started during the upload keeps
            // its own type.
            lastImageType = DORRATECImageType.Standard;
            if (DorratecApplication.IsGuest)
            {
                id = imageName;
            }
            else
            {
                 id = await UIManager.Instance.remoteDataService.PostScreenshotAsync(imageName, imgTex);
                SpecSceneManager.Instance.AddScreenShotToSpec(id, imageName, imageType);
            }
            imageGallery.AddImageToGallery(imageName, id, imgSpr, imageType);
        }
    }
}
