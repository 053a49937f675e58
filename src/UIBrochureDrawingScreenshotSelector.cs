/*
 * One row per drawing in the download dialog, showing the drawing name and its chosen screenshot.
 * Its button opens the manager's screenshot dropdown for this row's index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIBrochureDrawingScreenshotSelector : MonoBehaviour {
    public UIBrochureDownloadManager brochureDownloadManager;
    
    public TMP_Text drawingNameText;
    public Image drawingCurrentScreenshotImage;

    public int myIndex;

    public void OnScreenshotSelectionButton() {
        // Passing its own transform places the dropdown at this row.
        brochureDownloadManager.ShowScreenshotSelectionDropdown(transform, myIndex);
        
    }

    public void SetData(string name, int index, UIBrochureDownloadManager manager) {
        drawingNameText.text      = name;
        myIndex                   = index;
        brochureDownloadManager   = manager;
    }

    public void ChangeScreenshot(Sprite sprite) {
        drawingCurrentScreenshotImage.sprite = sprite;
    }
}
