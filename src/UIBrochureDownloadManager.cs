/*
 * Drives a download dialog for print files. It loads cover thumbnails for brochures and spec
 * booklets, lets the user pick a screenshot for each drawing, and builds booklet contact details
 * from the user, the office or a blank entry. It then asks the remote data service to prepare the
 * chosen file. Child buttons hold a reference to this manager and call back into it to record
 * selections in its fields, which OnContinueButtonPressed reads when building the request. A
 * cancellation token source is shared by the request, the progress coroutines and the cancel
 * button, and it is replaced after each run or cancellation. Progress is only simulated by timed
 * slider coroutines, and the result is shown once the slider is full.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Threading;
using UnityEngine.Serialization;
using TaltaTia.Remote.Types;
using DORRATEC;
using DORRATEC.NetworkService;
using Object = UnityEngine.Object;
using Task = System.Threading.Tasks.Task;

 /// <summary>
 /// Contact details sent with a spec booklet. The constructor sets every string to empty rather
 /// than null, so a fresh instance shows blank preview text and counts as empty in the phone and
 /// fileId checks.
 /// </summary>
 [Serializable]
public class ContactInfo {
    public long   id;
    public string type;
    public string name;
    public string phone;
    public string email;
    public string fileId;

    public ContactInfo() {
        id = 0;
        type = string.Empty;
        name = string.Empty;
        phone = string.Empty;
        email = string.Empty;
        fileId = string.Empty;
    }
}
public class UIBrochureDownloadManager : MonoBehaviour {
    public Button                  continueButton;
    public UIDownloadTabsManager   uiDownloadTabsManager;

    #region Cover Image - Brochures
    [Space(30)]
    [Header("Brochure - Cover Image")]
    public Transform                           brochureCoverImagesHolder;
    /// <summary>
    /// Buttons spawned for brochure covers, kept so ClearCoverImageList can destroy them before a
    /// reload.
    /// </summary>
    private List<UIBrochureCoverImageButton>   brochureCoverImageButtons = new List<UIBrochureCoverImageButton>();
    public GameObject                          brochureCoverImageButtonPrefab;
    /// <summary>
    /// Id of the selected brochure cover. It starts at 1 until a cover button reports another, and
    /// OnContinueButtonPressed sends it as a string.
    /// </summary>
    private int                                brochureCoverImageId = 1;
    private BrochureCoverImagesItem[]          brochureCoverImages; 
    #endregion
    
    #region Submittal Drawing Screenshot Selection
    [Space(10)]
    [Header("Brochure - Drawing Screenshot Selection")]
    public Transform                                    drawingScreenshotSelectorHolder;
    private List<UIBrochureDrawingScreenshotSelector>   drawingScreenshotSelectors = new List<UIBrochureDrawingScreenshotSelector>();
    /// <summary>
    /// Matches drawingScreenshotSelectors by index. Each entry holds the file id chosen for that
    /// drawing, and an empty string means none has been chosen yet.
    /// </summary>
    private List<string>                                drawingScreenshotFileIds = new List<string>();
    public GameObject                                   drawingScreenshotSelectorPrefab;
    public GameObject                                   screenshotDropdownPanel;
    public Transform                                    screenshotButtonHolder;
    private List<UIBrochureScreenshotButton>            screenshotButtons = new List<UIBrochureScreenshotButton>();
    public GameObject                                   screenshotButtonPrefab;
    /// <summary>
    /// Drawing index that the open screenshot dropdown applies to. A negative value makes
    /// OnScreenshotSelected apply the pick to every drawing.
    /// </summary>
    private int                                         currentDrawingIndex;
    #endregion
    
    #region Submittal Pricing Toggle

    [Space(30)] 
    [Header("Submittal")] public Button pricingToggle;

    #endregion

    #region Cover Image - Spec Manual

    [Space(30)]
    [Header("Spec Booklet - Cover Image")]
    public Transform                                    specBookletCoverImagesHolder;
    private List<UIBrochureCoverImageButton>            specBookletCoverImageButtons = new List<UIBrochureCoverImageButton>();
    public GameObject                                   specBookletCoverImageButtonPrefab;
    private int                                         specBookletCoverImageId = 1;
    private BrochureCoverImagesItem[]                   specBookletCoverImages;
    #endregion
    
    #region Contact Info - Spec Manual

    [Space(10)] [Header("Spec Booklet - Contact Info")]
    public RawImage logoImage;
    public TMP_InputField firstNameField;
    public TMP_InputField lastNameField;
    public TMP_InputField jobTitleField;
    public TMP_InputField usernameField;
    public TMP_InputField directLineField;
    public TMP_InputField extensionField;
    public TMP_InputField mobileField;
    public TMP_Dropdown contactInfoDropdown;
    
    [Space(10)]
    public TMP_Text nameText;
    public TMP_Text phoneText;
    public TMP_Text emailText;
    public RawImage logoPreviewImage;
    public GameObject emailHolder;
    public GameObject phoneHolder;
    public GameObject logoHolder;
    
    public GameObject contactInfoEditPanel;
    public Button contactInfoEditButton;
    public GameObject contactPreview;
    public Texture defaultContactImage;
    
    /// <summary>
    /// Contact shown in the booklet preview and copied into the booklet request. It is replaced as
    /// a whole on each dropdown change.
    /// </summary>
    private ContactInfo specBookletContactInfo = new ContactInfo();
    /// <summary>
    /// Last user record fetched or saved. ContactInfoEditInit and ContactInfoEditSave read and
    /// change it, so the user option must have loaded first.
    /// </summary>
    private UserResult userResult;
    /// <summary>
    /// Logo texture from the edit panel: downloaded, loaded from an uploaded file, or a 1x1
    /// placeholder. It is uploaded on save when the panel shows a non-default image.
    /// </summary>
    private Texture2D logoTexture;

    #endregion

    #region Downloading Panels
    [Space(30)]
    [Header("Downloading Panels")]
    public GameObject downloadFilePanel;
    public GameObject loadingFilePanel;
    public GameObject loadingFailPanel;
    public GameObject loadingSuccessPanel;
    public Button     downloadButton;
    public Slider     loadingSlider;
    #endregion

    //Singleton
    private static UIBrochureDownloadManager _instance;
    public static  UIBrochureDownloadManager Instance => _instance;
    /// <summary>
    /// Awake stores this component as the shared instance. Instance is null before any Awake and
    /// afterwards points at the most recently awakened one.
    /// </summary>
    private        void Awake()               => _instance = this;

    //For analytics use
    public string lastRequestedPrintFormat;


    /// <summary>
    /// Skips all loading when the connectivity check reports offline. Otherwise it clears old cover
    /// buttons and builds one toggle per brochure cover and one per booklet cover, each joined to
    /// its holder's ToggleGroup. It then switches on the first toggle of each set and loads the
    /// user contact preview.
    /// </summary>
    public async void Init() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) return;
        
        contactInfoEditPanel.SetActive(false);
        
        ClearCoverImageList();
        brochureCoverImages = await UIManager.Instance.remoteDataService.GetBrochureCoverImagesAsync("productBrochure");
        
        foreach (var item in brochureCoverImages) {
            var instance = Instantiate(brochureCoverImageButtonPrefab, brochureCoverImagesHolder);
            var imgButton = instance.GetComponent<UIBrochureCoverImageButton>();
            instance.GetComponent<Toggle>().group = brochureCoverImagesHolder.GetComponent<ToggleGroup>();
            imgButton.SetData(item.thumbnailTexture, item.title, item.id, this);
            brochureCoverImageButtons.Add(imgButton);
        }
        // Turning on the first toggle selects it within its group, so a cover starts out chosen.
        brochureCoverImageButtons[0].tgl.isOn = true;

        specBookletCoverImages = await UIManager.Instance.remoteDataService.GetBrochureCoverImagesAsync("specBooklet");
        foreach (var item in specBookletCoverImages) {
            var instance = Instantiate(specBookletCoverImageButtonPrefab, specBookletCoverImagesHolder);
            var imgButton = instance.GetComponent<UIBrochureCoverImageButton>();
            instance.GetComponent<Toggle>().group = specBookletCoverImagesHolder.GetComponent<ToggleGroup>();
            imgButton.SetData(item.thumbnailTexture, item.title, item.id, this, true);
            specBookletCoverImageButtons.Add(imgButton);
        }
        specBookletCoverImageButtons[0].tgl.isOn = true;
        
        // Option 0 fetches the user's own contact info, which also fills userResult for the edit
        // panel.
        OnSpecBookletContactDropdown(0);

    }

    #region Cover Image Methods
    
    /// <summary>
    /// Destroys both cover button sets and empties the lists, so a repeated Init does not stack
    /// duplicate buttons.
    /// </summary>
    public void ClearCoverImageList() {
        foreach (var btn in brochureCoverImageButtons)
            Destroy(btn.gameObject);
        foreach (var btn in specBookletCoverImageButtons)
            Destroy(btn.gameObject);
        
        brochureCoverImageButtons.Clear();
        specBookletCoverImageButtons.Clear();
    }
    
    /// <summary>
    /// Stores the id in the booklet slot or the brochure slot depending on the flag. The id is used
    /// only later, when a file is prepared.
    /// </summary>
    public void SetCoverImageId(int id, bool isSpecBooklet = false) {
        if (isSpecBooklet) {
            specBookletCoverImageId = id;
            return;
        }
        brochureCoverImageId = id;

    }
    #endregion

    #region Screenshot Methods
    
    /// <summary>
    /// Rebuilds one selector per drawing in the current spec. It destroys the old selectors first
    /// and resets every file id to empty. Example: a spec with 3 drawings yields selectors with
    /// indices 0, 1 and 2 and three empty ids.
    /// </summary>
    public void PopulateDrawingsList() {
        for (var i = drawingScreenshotSelectors.Count - 1; i >= 0; i--) {
            Destroy(drawingScreenshotSelectors[i].gameObject);
        }
        drawingScreenshotSelectors.Clear();
        drawingScreenshotFileIds.Clear();
        
        for (var i = 0; i < SpecBuilder.Instance.currentSpec.drawings.Length; i++) {
            var screenshotSelectionButton = Instantiate(drawingScreenshotSelectorPrefab, drawingScreenshotSelectorHolder).GetComponent<UIBrochureDrawingScreenshotSelector>();
            screenshotSelectionButton.SetData(SpecBuilder.Instance.currentSpec.drawings[i].name, i, this);
            
            drawingScreenshotSelectors.Add(screenshotSelectionButton);
            drawingScreenshotFileIds.Add(string.Empty);

        }
    }

    /// <summary>
    /// Appends one choice to the dropdown without clearing the existing entries.
    /// </summary>
    public void AddToScreenshotDropdown(Sprite sprite, string fileId) {
        var screenshotButton = Instantiate(screenshotButtonPrefab, screenshotButtonHolder).GetComponent<UIBrochureScreenshotButton>();
        screenshotButton.SetData(sprite, fileId, this);
        screenshotButtons.Add(screenshotButton);
    }
    
    /// <summary>
    /// Adds one button per gallery entry, using the dictionary key as the file id and the entry's
    /// image as its sprite. Existing buttons are kept, so ClearScreenshotDropdown runs first when a
    /// fresh list is wanted.
    /// </summary>
    public void PopulateScreenshotDropdown(Dictionary<string, UIGalleryImage> screenshots) {
        foreach (var screenshot in screenshots) {
            var screenshotButton = Instantiate(screenshotButtonPrefab, screenshotButtonHolder).GetComponent<UIBrochureScreenshotButton>();
            screenshotButton.SetData(screenshot.Value.img, screenshot.Key, this);
            screenshotButtons.Add(screenshotButton);
        }
    }

    /// <summary>
    /// Removes the first button whose file id matches and destroys its object. Ids already stored
    /// in drawingScreenshotFileIds are left as they are.
    /// </summary>
    public void RemoveScreenshot(string fileId) {
        var screenshot = screenshotButtons.Find(x => string.Equals(x.fileId, fileId));
        screenshotButtons.Remove(screenshot);
        Destroy(screenshot.gameObject);
    }

    public void ClearScreenshotDropdown() {
        foreach (var btn in screenshotButtons)
            Destroy(btn.gameObject);
        screenshotButtons.Clear();
    }

    /// <summary>
    /// Remembers which drawing the next pick applies to and moves the panel onto the caller's
    /// transform. Each call flips the panel's visibility, so a second click closes it.
    /// </summary>
    public void ShowScreenshotSelectionDropdown(Transform t, int index) {
        currentDrawingIndex = index;
        screenshotDropdownPanel.transform.position = t.position;
        
        screenshotDropdownPanel.SetActive(!screenshotDropdownPanel.activeInHierarchy);
    }

    /// <summary>
    /// Stores the picked file id and sprite for one drawing, or for all drawings when the index is
    /// negative, then closes the panel. Continue is enabled only once no drawing is left with an
    /// empty id. Example: with ids a and empty, continue stays disabled until index 1 is filled.
    /// </summary>
    public void OnScreenshotSelected(string id, Sprite sprite) {
        //if dropdown called from "replace all", overwrite all instead of selected;
        if (currentDrawingIndex < 0) {
            for (var i = 0; i < drawingScreenshotSelectors.Count; i++) {
                drawingScreenshotFileIds[i] = id;
                drawingScreenshotSelectors[i].ChangeScreenshot(sprite);
            }
        }
        else {
            drawingScreenshotFileIds[currentDrawingIndex] = id;
            drawingScreenshotSelectors[currentDrawingIndex].ChangeScreenshot(sprite);
        }
        screenshotDropdownPanel.SetActive(false);
        continueButton.interactable = drawingScreenshotFileIds.Contains(string.Empty) == false;

    }
    
    #endregion

    #region Contact Information Methods

    /// <summary>
    /// Builds the booklet contact from the dropdown value: 0 fetches the user, 1 fetches the
    /// office, and 2 starts a blank custom entry with the preview hidden. Any other value keeps the
    /// previous contact. The preview then shows the name and email and hides the phone row when the
    /// phone is empty. The logo is loaded by file id, or the default texture is used.
    /// </summary>
    public async void OnSpecBookletContactDropdown(int value) {
        switch (value) {
            case 0: //user
                userResult              = await RemoteDataService.Instance.GetUserInfo();
                specBookletContactInfo  = SetUserContactInfo(userResult);
                contactPreview.SetActive(true);
                emailHolder.SetActive(true);
                // Only the user contact can be edited. Option 1 disables the edit button, and
                // option 2 leaves it as it was.
                contactInfoEditButton.interactable = true;
                break;
            case 1: //office
                specBookletContactInfo = SetOfficeContactInfo(await RemoteDataService.Instance.GetOfficeInfo());
                contactPreview.SetActive(true);
                emailHolder.SetActive(false);
                contactInfoEditButton.interactable = false;
                break;
            case 2: //custom
                specBookletContactInfo = new ContactInfo();
                contactPreview.SetActive(false);

                break;
        }
        nameText.text  = specBookletContactInfo.name;
        emailText.text = specBookletContactInfo.email;
        phoneHolder.SetActive(!string.IsNullOrEmpty(specBookletContactInfo.phone));
        phoneText.text = specBookletContactInfo.phone;

        if (!string.IsNullOrEmpty(specBookletContactInfo.fileId)) {
            var logoTexture = await UIManager.Instance.remoteDataService.GetAnyImageAsync(specBookletContactInfo.fileId);
            logoPreviewImage.texture = logoTexture;
        }
        else
            logoPreviewImage.texture = defaultContactImage;
    }

    /// <summary>
    /// Maps office fields onto a contact of type office. The email stays empty, which matches the
    /// hidden email row for this option.
    /// </summary>
    private ContactInfo SetOfficeContactInfo(OfficeResult office) {
        var officeContactInfo = new ContactInfo {
                                                    fileId = office.imageId,
                                                    name   = office.officeName,
                                                    id     = office.id,
                                                    phone  = office.phone,
                                                    type   = "office"
                                                };

        return officeContactInfo;
    }

    /// <summary>
    /// The phone is the office line with the extension appended directly when the office line is
    /// set, otherwise the mobile number. Example: office 100 and extension 7 give 1007.
    /// </summary>
    private ContactInfo SetUserContactInfo(UserResult user) {
        var userContactInfo = new ContactInfo {
                                                  fileId = user.imageId,
                                                  name   = user.firstName + " " + user.lastName,
                                                  id     = user.id,
                                                  phone  = string.IsNullOrEmpty(user.officePhone) ? user.mobilePhone : user.officePhone+user.extension,
                                                  email  = user.email,
                                                  type   = "user"
                                              };

        return userContactInfo;
    }

    public void ToggleLogoOnContactPreview(bool enable) {
        logoHolder.SetActive(enable);
    }

    /// <summary>
    /// Opens the editor filled from userResult. When the image id is missing, logoTexture becomes a
    /// 1x1 placeholder and the preview shows the default image, which ContactInfoEditSave treats as
    /// having no logo.
    /// </summary>
    public async void ContactInfoEditInit() {
        contactInfoEditPanel.SetActive(true);
        
        if (!string.IsNullOrEmpty(userResult.imageId)) {
            logoTexture = await UIManager.Instance.remoteDataService.GetAnyImageAsync(userResult.imageId);
            logoImage.texture = logoTexture;
        }
        else {
            logoTexture = new Texture2D(1, 1);
            logoImage.texture = defaultContactImage;
        }

        firstNameField.text = userResult.firstName;
        lastNameField.text  = userResult.lastName;
        jobTitleField.text  = userResult.jobTitle;
        usernameField.text  = userResult.email;
        directLineField.text= userResult.officePhone;
        extensionField.text = userResult.extension;
        mobileField.text = userResult.mobilePhone;
    }

    /// <summary>
    /// Returns without saving unless the first name, last name and email fields are filled. It
    /// writes all fields into userResult, and uploads logoTexture only when the preview differs
    /// from the default image, storing the returned id. It then patches the user, keeps the
    /// returned record and reloads the user contact preview.
    /// </summary>
    public async void ContactInfoEditSave() {
        if (string.IsNullOrEmpty(firstNameField.text) || 
            string.IsNullOrEmpty(lastNameField.text) || 
            string.IsNullOrEmpty(usernameField.text)
           ) { return; }
        
        userResult.firstName    = firstNameField.text;
        userResult.lastName     = lastNameField.text;
        userResult.jobTitle     = jobTitleField.text;
        userResult.email        = usernameField.text;
        userResult.officePhone  = directLineField.text;
        userResult.extension = extensionField.text;
        userResult.mobilePhone  = mobileField.text;
        
        if (logoImage.texture != defaultContactImage) {
            var imageId = await RemoteDataService.Instance.PostScreenshotAsync("User Logo", logoTexture);
            userResult.imageId = imageId;
        }
        
        var result = await RemoteDataService.Instance.PatchUserInfo(userResult);
        userResult = result;
        
        // Reloading option 0 fetches the user again, so the preview reflects the saved record.
        OnSpecBookletContactDropdown(0);
    }

    public void OnSelectImageButton() {
    }

#pragma warning   disable IDE1006
    /// <summary>
    /// Receives a URL and starts loading it into the logo without waiting for the result.
    /// </summary>
    public void OnFileUpload(string url) =>
#pragma warning restore IDE1006
        LoadTextureToLogoImage(url);
    /// <summary>
    /// Fetches the URL as a texture and shows it in the edit panel. The texture becomes
    /// logoTexture, which ContactInfoEditSave uploads.
    /// </summary>
    async void LoadTextureToLogoImage(string url) {
        var www = UnityWebRequestTexture.GetTexture(url);

        await www.SendWebRequest();
        
        logoTexture = DownloadHandlerTexture.GetContent(www);
        logoImage.texture = logoTexture;
    }

#pragma warning disable IDE1006
    /// <summary>
    /// Binds to a function linked into the player build under the __Internal name rather than a
    /// separate library.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void UploadFile(string gameObjectName, string methodName, string filter, bool multiple);
#pragma warning restore IDE1006
    
    #endregion
    
    #region Download Methods
    /// <summary>
    /// Shared by the running request, the slider coroutines and the cancel button. It is disposed
    /// and replaced at the start of each request and after each cancellation, so a cancelled token
    /// is not reused.
    /// </summary>
    private CancellationTokenSource cts = new CancellationTokenSource();

    /// <summary>
    /// Guests get the login prompt, and offline users get nothing. Otherwise it locks the tabs,
    /// resets the panels and slider and starts the slow progress animation. It then chooses the
    /// request by fileType. Empty prepares a brochure with the chosen cover and drawing
    /// screenshots. spec-booklet prepares a booklet with the chosen cover and contact. submittal
    /// prepares a print job that passes whether the pricing toggle is active, and any other type
    /// prepares a print job with false.
    /// </summary>
    public async void OnContinueButtonPressed(string fileType) {
        if (DorratecApplication.IsGuest) {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) return;
        
        foreach (var tab in uiDownloadTabsManager.tabs) {
            tab.GetComponent<Button>().interactable = false;
        }
        cts.Dispose();
        cts = new CancellationTokenSource();
        loadingFailPanel.SetActive(false);
        loadingSuccessPanel.SetActive(false);
        downloadFilePanel.SetActive(true);
        loadingFilePanel.SetActive(true);
        loadingSlider.value = 0;
        downloadButton.interactable = false;
        
        StartCoroutine(SlowSliderProgress());
        
        bool success;
        if (string.IsNullOrEmpty(fileType)) { //Prints
            SendDownloadEvent("Product Brochure", "Processing Download");

            success = await UIManager.Instance.remoteDataService.PrepareBrochureAsync(brochureCoverImageId.ToString(), SpecBuilder.Instance.currentSpec, "1", drawingScreenshotFileIds, cts.Token);
            
        }else if (String.Equals(fileType, "spec-booklet")) {
            
            // Copies the contact so that clearing the file id below affects only this request, not
            // the stored preview contact.
            var bookletContactInfo = new ContactInfo {
                                                         id     = specBookletContactInfo.id,
                                                         type   = specBookletContactInfo.type,
                                                         name   = specBookletContactInfo.name,
                                                         phone  = specBookletContactInfo.phone,
                                                         email  = specBookletContactInfo.email,
                                                         fileId = specBookletContactInfo.fileId
                                                     };
            // A hidden logo row means the booklet is sent without a logo.
            if (logoHolder.activeInHierarchy == false) bookletContactInfo.fileId = string.Empty;
                
            SendDownloadEvent("spec-booklet", "Processing Download");
            // Generate for spec-booklet
            success = await UIManager.Instance.remoteDataService.PrepareSpecBookletAsync(specBookletCoverImageId.ToString(), SpecBuilder.Instance.currentSpec.id.ToString(), bookletContactInfo, cts.Token);
            
        }else if (String.Equals(fileType, "submittal")) {
            SendDownloadEvent(fileType, "Processing Download");
            
            success = await UIManager.Instance.remoteDataService.PreparePrintJobAsync(SpecBuilder.Instance.currentSpec.id.ToString(), fileType, cts.Token, pricingToggle.gameObject.activeInHierarchy);

        } else {
            SendDownloadEvent(fileType, "Processing Download");
            // Spec / Attribute Book
            success = await UIManager.Instance.remoteDataService.PreparePrintJobAsync(SpecBuilder.Instance.currentSpec.id.ToString(), fileType, cts.Token, false);
        }
        
        // Stops the slow animation. Then either the dialog closes on cancellation, or the slider
        // finishes with the request's result.
        StopAllCoroutines();
        if (cts.IsCancellationRequested) {
            cts.Dispose();
            cts = new CancellationTokenSource();
            downloadFilePanel.SetActive(false);
        }else
            StartCoroutine(FastSliderProgress(success));
    }

    /// <summary>
    /// Remembers the format for the later download event and records the named analytics event with
    /// that format under a DownloadType key.
    /// </summary>
    public void SendDownloadEvent(string fileType, string eventName) {
        lastRequestedPrintFormat = fileType;
        
        var param = new Dictionary<string, object> {
                                                       {"DownloadType ", lastRequestedPrintFormat}
                                                   };
        
        AnalyticsManager.instance.recordEvent(eventName, param);
    }
    #endregion

    /// <summary>
    /// Shows success or failure, and allows downloading only on success.
    /// </summary>
    private void OnSliderComplete(bool status) {
        loadingFilePanel.SetActive(false);
        loadingFailPanel.SetActive(!status);
        loadingSuccessPanel.SetActive(status);
        downloadButton.interactable = status;
    }
    
    /// <summary>
    /// Adds 0.05 every 0.025 seconds by starting a new copy of itself until the slider reaches 90
    /// percent of its maximum. With a maximum of 1 that takes about 18 steps, or 0.45 seconds, and
    /// FastSliderProgress fills the rest.
    /// </summary>
    private IEnumerator SlowSliderProgress() {
        loadingSlider.value += .05f;
        yield return new WaitForSeconds(0.025f);
        if (loadingSlider.value < loadingSlider.maxValue*.9f) {
            StartCoroutine(SlowSliderProgress());
        }
    }

    /// <summary>
    /// Adds 1 per step until the slider reaches its maximum, then reports the result. The slider
    /// clamps its value, so with a maximum of 1 a single step completes it. A cancellation seen
    /// here closes the dialog and replaces the token.
    /// </summary>
    private IEnumerator FastSliderProgress(bool status) {
        loadingSlider.value += 1f;

        if (cts.IsCancellationRequested) {
            cts.Dispose();
            cts = new CancellationTokenSource();
            StopAllCoroutines();
            downloadFilePanel.SetActive(false);
        }

        yield return new WaitForSeconds(0.025f);
        if (loadingSlider.value < loadingSlider.maxValue) {
            StartCoroutine(FastSliderProgress(status));
        }
        else
            OnSliderComplete(status);
        
    }
    /// <summary>
    /// While a request is still preparing, shown by neither result panel being visible and download
    /// being disabled, it cancels the token and leaves closing the dialog to the awaiting code.
    /// Otherwise it closes the dialog. Either way it disables download and unlocks the tabs.
    /// </summary>
    public void OnCancelButtonPressed() {
        if (!loadingSuccessPanel.activeInHierarchy && !loadingFailPanel.activeInHierarchy && !downloadButton.interactable)
            cts.Cancel();
        else 
            downloadFilePanel.SetActive(false);
        
        downloadButton.interactable = false;

        foreach (var tab in uiDownloadTabsManager.tabs)
            tab.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Returns when the last connectivity check found no connection. Otherwise it records the
    /// download event with the last format, starts the download without awaiting it, then resets
    /// and closes the dialog and unlocks the tabs.
    /// </summary>
    public void OnDownloadButtonPressed() {
        if (!ConnectivityChecker.Instance.isConnected) return;
        
        SendDownloadEvent(lastRequestedPrintFormat, "Downloading File");
        ConnectivityChecker.Instance.CheckInternetConnection();
        UIManager.Instance.remoteDataService.DownloadPrintFileAsync(SpecBuilder.Instance.currentSpec);
        loadingFailPanel.SetActive(false);
        loadingSuccessPanel.SetActive(false);
        downloadButton.interactable = false;

        foreach (var tab in uiDownloadTabsManager.tabs)
            tab.GetComponent<Button>().interactable = true;
        
        downloadFilePanel.SetActive(false);
    }
    
}
