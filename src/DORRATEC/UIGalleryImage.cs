/*
 * One thumbnail in an image gallery. SetImage fills the preview, name, tooltip and type label, and
 * remembers the owning gallery and index. Previewing goes through that stored gallery, while
 * toggle selection reports to the ImageGallery singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORRATEC
{
    public class UIGalleryImage : MonoBehaviour
    {
        public Image MiniPreviewImage;
        public GameObject selectionOverlay;
        public UITooltipController toolTip;
        public TMP_Text nameText,imgeTypeText;
        public Toggle toggle;

        private Sprite targetSprite;
        /// <summary>
        /// Exposes the sprite passed to SetImage; PreviewThisImage sends it to the gallery.
        /// </summary>
        public Sprite img
        {
            get{return targetSprite;}
        }

        private int indexNo;
        public int GalleryImageIndex
        {
            get{return indexNo;}
        }

        private ImageGallery gallery;

        public string ssName;
        public string ssFileID;

        public DORRATECImageType imageTag;

        public void SetImage(ImageGallery imageGallery, Sprite screenShotSprite, string screenShotName, string fileID, DORRATECImageType imageTag, int index = -1)
        {
            MiniPreviewImage.sprite = screenShotSprite;
            targetSprite = screenShotSprite;
            toolTip.tooltipText = screenShotName;
            nameText.text = screenShotName;
            ssName = screenShotName;
            ssFileID = fileID;
            gallery = imageGallery;
            this.imageTag = imageTag;
            EnableCorrectImageTag();
            // The default of -1 keeps the current indexNo, which stays 0 if it was never set.
            if (index != -1) { indexNo = index; }
        }

        public void EnableCorrectImageTag()
        {
            // Only Standard, UHD and pano set a label; any other type leaves the previous text.
            if (imageTag == DORRATECImageType.Standard)
            { imgeTypeText.text = "SD"; }
            if (imageTag ==DORRATECImageType.UHD)
            { imgeTypeText.text = "4K"; }
            if (imageTag == DORRATECImageType.pano)
            { imgeTypeText.text = "360"; }
        }

        public void PreviewThisImage()
        {
            // Needs SetImage to have run first, since gallery is only assigned there.
            gallery.SetPreviewImage(img);
        }

        public void UpdateSelectedImage(int imageIndex)
        {
        }

        public void OnSelect(bool isSelected)
        {
            // Selection reports to ImageGallery.Instance rather than to the gallery reference
            // stored by SetImage.
            ImageGallery.Instance.OnSelectImage(isSelected, this);
        }
    }
}
