/*
 * One choice in the screenshot dropdown. Pressing it logs its file id and hands that id and its
 * sprite to the manager, which applies them to the current drawing or to all drawings.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBrochureScreenshotButton : MonoBehaviour {
    public UIBrochureDownloadManager brochureDownloadManager;
    public Image                     screenshotImage;
    private Sprite                   imageSprite;
    public string                    fileId;

    public void SetData(Sprite sprite, string id, UIBrochureDownloadManager manager) {
        imageSprite             = sprite;
        fileId                  = id;
        brochureDownloadManager = manager;
        screenshotImage.sprite  = imageSprite;
    }

    public void OnScreenshotButton() {
        Debug.Log("Screenshot selected:" + fileId);
        brochureDownloadManager.OnScreenshotSelected(fileId, screenshotImage.sprite);
    }
}
