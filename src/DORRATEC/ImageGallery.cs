/*
 * Drives a screenshot gallery panel: it downloads a spec's screenshots as sprites, builds one tile
 * per screenshot name, filters tiles by image type, and shows a scaled preview. A load runs
 * asynchronously under a shared CancellationTokenSource. Switching to a different spec id tears
 * down all tiles and selection state first. Selected tiles are tracked in a second dictionary,
 * which feeds the selection panel, the download-to-disk action and the confirmed delete that also
 * calls the backend. A cached layout measurement, taken at the start of each load, later scrolls
 * the grid to keep the tile at indexNo in view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace DORRATEC
{
    public class ImageGallery : MonoBehaviour
    {
        /// <summary>
        /// Tiles keyed by screenshot name; a name already present is skipped on load and updated in
        /// place by AddImageToGallery.
        /// </summary>
        private Dictionary<string, UIGalleryImage> imagesInGallery = new Dictionary<string, UIGalleryImage>();
        /// <summary>
        /// Tile position used for scrolling; -1 means none, which makes RefreshGalleryLayout skip
        /// repositioning.
        /// </summary>
        private int indexNo = -1;
        /// <summary>
        /// Any real spec id differs from this, so the first load always takes the teardown branch.
        /// </summary>
        private string specID = "-1"; // Initial value for empty spec
        /// <summary>
        /// Subset of imagesInGallery under the same name keys; download and delete act only on
        /// these.
        /// </summary>
        private Dictionary<string, UIGalleryImage> selectedImages = new Dictionary<string, UIGalleryImage>();

        /// <summary>
        /// Shared by every load; CancelAndRepopulateGallery cancels it, then replaces it with a
        /// fresh source.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        [Header("Images")] [Space(10)] public GameObject GalleryImagePrefab;
        public GridLayoutGroup GalleryImagesContainer;

        [Header("Preview Image")] [Space(10)] public Image PreviewImage;
        public RectTransform PreviewImagePanel;

        [Header("Indicators")] [Space(10)] public Slider progressTracker;
        public GameObject EmptyGallery;

        [Header("Editing")] [Space(10)] public GameObject selectionPanel;
        
        public Localize selectionText;
        public LocalizationParamsManager selectionTextParams;
        /// <summary>
        /// Assigned as the localization term, with the count passed as the "amount" parameter.
        /// </summary>
        private string selectedImagesString = "{amount} images selected";
        public GameObject deleteConfirmPanel;

        public TMP_Text deleteConfirmTitle;
        public TMP_Text deleteConfirmMessage;

        private LocalizedString deleteTitleString = "Deleting {amount} images";
        private LocalizedString deleteMessageString = "Are you sure you want to delete images?";

        public Button downloadButton;

        /// <summary>
        /// The fields from here to previewImageDeltaSize are filled by SetGalleryResolutionVars at
        /// the start of each load and read when scrolling.
        /// </summary>
        private float imageHeight;
        private float bottomPadding;
        private float containerOriginalYPos;
        private int ImagesThatFitInPreviewMode;

        private RectTransform previewImageRectTransform;
        private Vector2 previewImageAnchoredPos;
        private Vector2 previewImageDeltaSize;
        private bool isFullscreen;

        private static ImageGallery instance; 

        /// <summary>
        /// Lazily finds the first ImageGallery in the scene and caches it; it stays null if none
        /// exists.
        /// </summary>
        public static ImageGallery Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<ImageGallery>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Filters below only toggle tile visibility; tiles stay in the dictionary and selection is
        /// unchanged.
        /// </summary>
        public void ShowAllImages()
        {
            foreach (KeyValuePair<string, UIGalleryImage> img in imagesInGallery)
            {
                img.Value.gameObject.SetActive(true);
            }
        }

        public void ShowHDImages()
        {
            foreach (KeyValuePair<string, UIGalleryImage> img in imagesInGallery)
            {
                if (img.Value.imageTag == DORRATECImageType.UHD)
                {
                    img.Value.gameObject.SetActive(true);
                }
                else
                {
                    img.Value.gameObject.SetActive(false);
                }
            }
        }

        public void ShowStandardImages()
        {
            foreach (KeyValuePair<string, UIGalleryImage> img in imagesInGallery)
            {
                if (img.Value.imageTag == DORRATECImageType.Standard)
                {
                    img.Value.gameObject.SetActive(true);
                }
                else
                {
                    img.Value.gameObject.SetActive(false);
                }
            }
        }
        
        public void Show360Images()
        {
            foreach (KeyValuePair<string, UIGalleryImage> img in imagesInGallery)
            {
                if (img.Value.imageTag == DORRATECImageType.pano)
                {
                    img.Value.gameObject.SetActive(true);
                }
                else
                {
                    img.Value.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Starts a load without waiting and discards the task, so callers can't await it; the
        /// public async overload can be awaited instead.
        /// </summary>
        public void PopulateGallery(SpecSceneModel.ScreenShot[] screenShotsSource, string specID)
        {

            _ = PopulateGalleryAsync(screenShotsSource, specID, cts.Token);
        }

        public async Task PopulateGalleryAsync(SpecSceneModel.ScreenShot[] screenShotsSource, string specID)
        {
            await PopulateGalleryAsync(screenShotsSource, specID, cts.Token);
        }
        
        //FUNCTION FOR POPULATING GALLERY WITH ALL IMAGES
        protected async Task PopulateGalleryAsync(SpecSceneModel.ScreenShot[] screenShotsSource, string specID, CancellationToken ct)
        {
            // Without a connection the method returns before touching the UI, so the previous
            // gallery stays as it was.
            ConnectivityChecker.Instance.CheckInternetConnection();
            if (!ConnectivityChecker.Instance.isConnected) return;

            EmptyGallery.SetActive(false);
            SetGalleryResolutionVars();

            // A new spec id destroys every tile and resets selection, the selection panel, the
            // download button and the brochure dropdown. Loading the same spec again keeps
            // existing tiles and only adds missing names.
            if (this.specID != specID)
            {
                this.specID = specID;

                //delete existing images
                foreach (KeyValuePair<string, UIGalleryImage> image in imagesInGallery)
                {
                    Destroy(image.Value.gameObject);
                }

                imagesInGallery.Clear();
                selectedImages.Clear();
                selectionPanel.SetActive(false);
                downloadButton.interactable = false;

                // A non-zero tracker means an earlier load is still part-way through. The earlier
                // load is cancelled and a fresh load is queued; when ct comes from the same
                // source, this call also sees the cancellation at its first loop check and
                // returns.
                if (progressTracker.value != 0)
                {
                    CancelAndRepopulateGallery(screenShotsSource, specID);
                }

                UIBrochureDownloadManager.Instance.ClearScreenshotDropdown();

            }

            progressTracker.value = 0;
            if (screenShotsSource != null && screenShotsSource.Length > 0)
            {
                for (int i = 0; i < screenShotsSource.Length; i++)
                {
                    if (ct.IsCancellationRequested)
                        return;
                    // Shows the midpoint of the current item; with 4 screenshots, item 0 gives
                    // 0.125 and item 3 gives 0.875.
                    progressTracker.value = (i + 0.5f) / screenShotsSource.Length;

                    // Names already shown are skipped, so no fetch happens for them.
                    if (!imagesInGallery.ContainsKey(screenShotsSource[i].screenShotName))
                    {
                        //load texture
                        await new WaitForEndOfFrame();
                        var tex = await UIManager.Instance.remoteDataService.GetAnyImageAsync(screenShotsSource[i].screenShotId);
                        Debug.Log( $"<color=magenta>Getting image {screenShotsSource[i].imageType}:{screenShotsSource[i].screenShotName} - {screenShotsSource[i].screenShotId}</color>" +
                                   $"\nImage proportions: {tex.width}, {tex.height}:");
                        var rect = new Rect(0, 0, tex.width, tex.height);
                        var sprite = Sprite.Create(tex, rect, new Vector2(tex.width, tex.height), 100);

                        // Checked again after the fetch, so a load cancelled during the download
                        // never adds a tile from the old spec.
                        if (ct.IsCancellationRequested)
                            return;
                        AddImageToGallery(screenShotsSource[i].screenShotName, screenShotsSource[i].screenShotId, sprite, screenShotsSource[i].imageType);
                    }
                }

                progressTracker.value = 0;
            }

            progressTracker.value = 0;
            // The empty-state indicator appears when no tiles exist, including when the source
            // array is null or empty.
            if (imagesInGallery.Count == 0)
            {
                EmptyGallery.SetActive(true);
            }
        }

        /// <summary>
        /// Only destroys tiles; the selection dictionary and the stored specID are left as they
        /// are.
        /// </summary>
        public void ClearGallery()
        {
            foreach (KeyValuePair<string, UIGalleryImage> image in imagesInGallery)
            {
                Destroy(image.Value.gameObject);
            }

            imagesInGallery.Clear();
        }

        /// <summary>
        /// Cancels first, then waits a frame so loops holding the old token can observe it. Only
        /// then is the source disposed and replaced, and the load rerun with the new token.
        /// </summary>
        private async void CancelAndRepopulateGallery(SpecSceneModel.ScreenShot[] screenShotsSource, string specID)
        {
            cts.Cancel();

            //WAIT FOR NEXT FRAME
            await new WaitForEndOfFrame();

            cts.Dispose();
            cts = new CancellationTokenSource();

            if (DorratecApplication.Instance.EnableDetailedDebugLogs)
            {
                Debug.Log($"<color=#FFAA00>Retrying with {screenShotsSource.Length} screenshots</color>");
            }
            await PopulateGalleryAsync(screenShotsSource, specID, cts.Token);
        }

        //SETUP DIMENSIONS BASED ON DISPLAY RESOLUTION
        void SetGalleryResolutionVars()
        {
            // Caches the grid's resting Y so scrolling offsets are applied from a fixed base
            // instead of compounding.
            containerOriginalYPos = GalleryImagesContainer.transform.localPosition.y;
            // One row step is the cell height plus the vertical spacing.
            imageHeight = GalleryImagesContainer.cellSize.y + GalleryImagesContainer.spacing.y;
            bottomPadding = GalleryImagesContainer.padding.bottom;

            RectTransform panelToFit = GalleryImagesContainer.transform.parent.GetComponent<RectTransform>();
            float screenHeight = panelToFit.rect.height;
            // Whole rows that fit in the parent panel; with a 600-high panel and 110 per row, 5.45
            // - 0.5 rounds to 5.
            ImagesThatFitInPreviewMode = Mathf.RoundToInt(screenHeight / imageHeight - .5f);

            previewImageRectTransform = PreviewImage.GetComponent<RectTransform>();

            // Preview transform position and size are captured here before any later resizing.
            previewImageAnchoredPos = previewImageRectTransform.anchoredPosition;
            previewImageDeltaSize = previewImageRectTransform.sizeDelta;
        }

        //CORE FUNCTION FOR ADDING IMAGES TO GALLERY
        public void AddImageToGallery(string name, string fileID, Sprite sprite, DORRATECImageType imageTag)
        {
            //check if image exists and replace it with the new screenshot
            if (imagesInGallery.ContainsKey(name))
            {
                // An existing name gets new content but no new dropdown entry and no layout
                // refresh.
                imagesInGallery[name].SetImage(this, sprite, name, fileID, imageTag);
                return;
            }
            
            UIGalleryImage uiGalleryImage = Instantiate(GalleryImagePrefab, GalleryImagesContainer.transform).GetComponent<UIGalleryImage>();
            // The final argument is the tile's one-based position at creation time.
            uiGalleryImage.SetImage(this, sprite, name, fileID, imageTag, imagesInGallery.Count + 1);
            UIBrochureDownloadManager.Instance.AddToScreenshotDropdown(sprite, fileID);
            
            //otherwise create new image
            imagesInGallery.Add(name, uiGalleryImage);
            // Rebuilds the grid after the new child is added, over the next frames.
            RefreshGalleryLayout();
            EmptyGallery.SetActive(false);
        }

        //function for setting the preview image when a selection is made
        public void SetPreviewImage(Sprite ssImage)
        {
            PreviewImage.sprite = ssImage;
            // Starts from the sprite's native size, then shrinks to fit the panel, width first and
            // then height. A 2000x1000 image in an 800x600 panel scales by 0.4 to 800x400, which
            // already fits the height.
            PreviewImage.SetNativeSize();
            float parentWidth = PreviewImagePanel.rect.width;
            float parentHeight = PreviewImagePanel.rect.height;

            if (PreviewImage.rectTransform.rect.width > parentWidth)
            {
                float widthScalerFactor = parentWidth / PreviewImage.rectTransform.rect.width;
                PreviewImage.rectTransform.sizeDelta *= widthScalerFactor;
            }

            if (PreviewImage.rectTransform.rect.height > parentHeight)
            {
                float heightScalerFactor = parentHeight / PreviewImage.rectTransform.rect.height;
                PreviewImage.rectTransform.sizeDelta *= heightScalerFactor;
            }

            PreviewImagePanel.gameObject.SetActive(true);
        }

        ////SELECTION FUNCTIONS ////

        public void OnSelectImage(bool isSelected, UIGalleryImage image)
        {
            if (isSelected)
            {
                // Keyed by tile name, so a repeated select event doesn't add a duplicate or change
                // the count.
                if (!selectedImages.ContainsKey(image.ssName))
                {
                    selectedImages.Add(image.ssName, image);
                }

                selectionPanel.SetActive(true);
                downloadButton.interactable = true;
                selectionText.Term = selectedImagesString;
                selectionTextParams.SetParameterValue("amount", selectedImages.Count.ToString());
            }
            else
            {
                if (selectedImages.ContainsKey(image.ssName))
                {
                    selectedImages.Remove(image.ssName);
                }

                // The panel and download button turn off only when the last selected tile is
                // removed; otherwise the count text is refreshed.
                if (selectedImages.Count < 1)
                {
                    selectionPanel.SetActive(false);
                    downloadButton.interactable = false;
                }
                else
                {
                    selectionText.Term = selectedImagesString;
                    selectionTextParams.SetParameterValue("amount", selectedImages.Count.ToString());
                }
            }
        }

        public void OnSelectAll()
        {
            foreach (KeyValuePair<string, UIGalleryImage> image in imagesInGallery)
            {
                // Setting isOn changes the toggle state, and Unity raises the toggle's
                // value-changed event only when the value actually changes.
                image.Value.toggle.isOn = true;
            }
        }

        public void OnDeselectAll()
        {
            foreach (KeyValuePair<string, UIGalleryImage> image in imagesInGallery)
            {
                image.Value.toggle.isOn = false;
            }
        }

        public void OnDelete()
        {
            // The placeholder in both texts is replaced with the current selection count.
            deleteConfirmPanel.SetActive(true);
            deleteConfirmTitle.text = deleteTitleString;
            deleteConfirmTitle.text =
                deleteConfirmTitle.text.Replace("{[amount]}", selectedImages.Count.ToString());
            deleteConfirmMessage.text = deleteMessageString;
            deleteConfirmMessage.text =
                deleteConfirmMessage.text.Replace("{[amount]}", selectedImages.Count.ToString());
        }

        //function tied to download button
        public async void OnDownload()
        {
            if (DorratecApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
            }
            else
            {
                // Files go under persistentDataPath/Screenshots/<specID>/, with each file named
                // after its tile key.
                var downloadsPath = Path.Combine(Application.persistentDataPath, "Screenshots", specID) + Path.DirectorySeparatorChar;
                
                Utils.EnsureDirectoryExists(downloadsPath);

                string ssDownloadPath = "";
                foreach (KeyValuePair<string, UIGalleryImage> image in selectedImages)
                {
                    ssDownloadPath = downloadsPath + image.Key;
                    
                    Utils.SaveTextureToFile(image.Value.img.texture, ssDownloadPath,Utils.DorratecSupportedImageFormat.PNG);
                    AnalyticsManager.instance.recordEvent("Screenshot Downloaded", "Image Type", image.Value.imageTag.ToString());
                }
                
                // Only the last saved path is kept, converted to backslashes and stripped of
                // quotes, and the Windows explorer selects that .png file. With nothing selected,
                // no file is written and the path stays empty.
                ssDownloadPath = ssDownloadPath.Replace("/", "\\").Replace("\"", "");
                await Process.Start("explorer.exe", $"/select,\"{ssDownloadPath}.png\"");
            }
        }

        public void OnDeleteConfirm()
        {
            selectionPanel.SetActive(false);
            downloadButton.interactable = false;
            deleteConfirmPanel.SetActive(false);

            // File ids of the removed tiles, collected for the single backend call made after the
            // loop.
            List<string> screenShotsToRemove = new List<string>();

            //delete selected images from gallery
            foreach (KeyValuePair<string, UIGalleryImage> image in selectedImages)
            {
                screenShotsToRemove.Add(image.Value.ssFileID);
                UIBrochureDownloadManager.Instance.RemoveScreenshot(image.Value.ssFileID);
                // Removal comes from imagesInGallery, not selectedImages, so iterating
                // selectedImages here is unaffected; selectedImages is cleared after the loop.
                imagesInGallery.Remove(image.Key);
                Destroy(image.Value.gameObject);
            }
            
            selectedImages.Clear();
            
            //call backend to delete files
            SpecSceneManager.Instance.RemoveScreenShotsFromSpec(screenShotsToRemove);

            if (imagesInGallery.Count == 0)
            {
                EmptyGallery.SetActive(true);
            }
        }

        /// <summary>
        /// Passes the current indexNo to each tile so it can update its own selected look.
        /// </summary>
        private void UpdateSelectedImage()
        {
            foreach (UIGalleryImage image in imagesInGallery.Values)
            {
                image.UpdateSelectedImage(indexNo);
            }
        }

        /// <summary>
        /// With ImagesThatFitInPreviewMode 5, rows 110 high and 20 tiles, the integer half-window
        /// is 2. At indexNo 8 the offset is (8 - 2.5) * 110 = 605. At indexNo 19 it exceeds 20 - 2,
        /// so the offset clamps to (20 - 5.5) * 110 = 1595 plus the bottom padding. Near the end,
        /// the second branch overrides the first.
        /// </summary>
        void SetImageHeightToMatchSelected()
        {
            float heightAdjustment = 0;
            if (indexNo > (ImagesThatFitInPreviewMode / 2))
            {
                heightAdjustment = indexNo - (ImagesThatFitInPreviewMode / 2 + 0.5f);
                heightAdjustment *= imageHeight;
            }

            if (indexNo > ((imagesInGallery.Count) - ImagesThatFitInPreviewMode / 2))
            {
                heightAdjustment = imagesInGallery.Count - (ImagesThatFitInPreviewMode + 0.5f);
                heightAdjustment *= imageHeight;
                heightAdjustment += bottomPadding;
            }

            GalleryImagesContainer.transform.localPosition = new Vector3(
                GalleryImagesContainer.transform.localPosition.x,
                containerOriginalYPos + heightAdjustment,
                GalleryImagesContainer.transform.localPosition.z);
        }

        private async void RefreshGalleryLayout()
        {
            // Disabling the GridLayoutGroup for one frame and re-enabling it makes the layout
            // rebuild with the new child. Scrolling waits another frame, so it uses the settled
            // layout.
            GalleryImagesContainer.enabled = false;
            await new WaitForEndOfFrame();
            GalleryImagesContainer.enabled = true;
            await new WaitForEndOfFrame();
            if (indexNo != -1)
            {
                SetImageHeightToMatchSelected();
            }
        }
    }
}
