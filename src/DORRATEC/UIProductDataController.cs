/*
 * Holds the references and text for one product card or data row, and handles its hover and
 * selection. Selecting opens the offline detail card with the linked prefab's product data and
 * offline image. Hovering shows the info image and the caller can underline the header.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UIProductDataController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        public TextMeshProUGUI headerText;
        public TextMeshProUGUI dataText;
        public Image infoImage;
        /// <summary>
        /// Set by UIOfflineProductManager when the card is built; OfflineProductSelected needs it
        /// set before it runs.
        /// </summary>
        public GameObject linkedPrefab;
        public Image productImage;
        public string linkedPrefabName;
        public string linkedPrefabDisplayName;

        public void OfflineProductSelected()
        {
            ProductObject po = linkedPrefab.GetComponent<ProductObject>();
            // The null-conditional lets a prefab without an offline image still open the detail
            // card, with a null sprite.
            Sprite offlineImage = linkedPrefab.GetComponent<UIOfflineProductImage>()?.OfflineImage;
            UIManager.Instance.ShowOfflineProductDetailCard(true, po?.product, offlineImage);
        }

        public void OfflineProductNameUnderlineAsHovered(bool underline)
        {
            if (underline)
            {
                // OR sets the underline bit and leaves the other font styles as they are.
                headerText.fontStyle |= FontStyles.Underline;
                return;
            }

            // XOR clears the bit only when it is already set, so a call with false is meant to
            // follow a call with true.
            headerText.fontStyle ^= FontStyles.Underline;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Data rows made by the detail panel may have no info image, hence the null check.
            if (infoImage != null)
            {
                infoImage.enabled = true;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (infoImage != null)
            {
                infoImage.enabled = false;
            }
        }
    }
}
