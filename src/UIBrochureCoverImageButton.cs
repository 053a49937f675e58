/*
 * One cover thumbnail toggle. SetData fills it and links it to the manager, and switching it on
 * reports its id to the brochure or booklet slot.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UIBrochureCoverImageButton : MonoBehaviour {
    public int                     id;
    public RawImage                image;
    public TMP_Text                text;
    public Toggle                  tgl;
    public bool                    isSpecBookletCover;
    public UIBrochureDownloadManager brochureManager;

    public void SetData(Texture2D texture, string name, int imageId, UIBrochureDownloadManager brochureDownloadManager, bool isSpecBooklet = false) {
        image.texture      = texture;
        text.text          = name;
        id                 = imageId;
        isSpecBookletCover = isSpecBooklet;
        brochureManager    = brochureDownloadManager;
    }

    public void OnButtonPressed(bool enabled) {
        // Switching off is ignored, so in a toggle group only the newly chosen cover reports its
        // id.
        if (!enabled)
            return;
        brochureManager.SetCoverImageId(id, isSpecBookletCover);
    }
}
