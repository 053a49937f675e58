/*
 * Builds the offline product list from a set of prefabs and filters it by product type. Init turns
 * each usable prefab into a card under the listing, copying its name, image and type onto the
 * card, then selects the counters type. OnSelectType shows only cards of the chosen type, counts
 * them, recolours the type tabs and refreshes the header. The count is kept in productCount so
 * UpdateText can rebuild the quantity line when the language changes. Other code reaches the
 * component through the Instance property, which Init also sets.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace DORRATEC
{
    public class UIOfflineProductManager : MonoBehaviour
    {

        /// <summary>
        /// Source prefabs; each one should carry ProductObject, UIOfflineProductImage and
        /// GenericProductType, since Init reads all three from it.
        /// </summary>
        public List<GameObject> offlineProducts;

        [Space(10)]
        public TextMeshProUGUI categoryText;
        public TextMeshProUGUI productQuantityText;

        [Space(10)]
        public GameObject prefabProductCard;
        public Transform contentProductListing;

        LocalizedString titleString                 = "Generic Products";
        LocalizedString quantityString              = "125 Products Availab";

        /// <summary>
        /// Number of cards visible for the selected type; it is set by OnSelectType and read by
        /// UpdateText.
        /// </summary>
        private int productCount;

        [Space(10)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;

        /// <summary>
        /// Resolved on every read, so a palette change is picked up without caching.
        /// </summary>
        public Color tabActive      { get { return WhiteLabelConfig.GetColor(TabActive); } }
        public Color tabInactive    { get { return WhiteLabelConfig.GetColor(TabInactive); } }

        public List<UIGenericProductTypeTab> typeTabs;

        /// <summary>
        /// Cards made by Init, kept so OnSelectType can show or hide them without searching the
        /// hierarchy.
        /// </summary>
        private List<GameObject> productCards = new List<GameObject>();

        private static UIOfflineProductManager instance;
        public static UIOfflineProductManager Instance
        {
            get { 
                // Lazy lookup for callers that run before Init has assigned the instance.
                if (instance == null)
                {
                    instance = FindObjectOfType<UIOfflineProductManager>();
                }
                return instance; 
            }
        }


        void OnEnable()
        {
            // Subscribed only while enabled, so a disabled panel ignores language changes and
            // OnDisable removes the handler again.
            LocalizationManager.OnLanguageChange += UpdateText;
        }

        void OnDisable()
        {
            LocalizationManager.OnLanguageChange -= UpdateText;
        }

        void UpdateText()
        {
            categoryText.text = titleString;
            // The count is put in front of the localized suffix, so three visible cards give "3"
            // followed by the translated quantity text.
            productQuantityText.text = productCount.ToString() + quantityString;
        }

        public void Init()
        {
            // Init claims the instance directly instead of relying on the lazy scene search.
            instance = this;

            UpdateText();

            // Load offline products
            foreach (GameObject prefab in offlineProducts)
            {
                // Empty entries in the inspector list are skipped, so no card is made for them.
                if (prefab == null)
                    continue;

                GameObject offlineProduct = Instantiate(prefabProductCard, contentProductListing);

                UIProductDataController dataController   = offlineProduct.GetComponent<UIProductDataController>();

                ProductObject po = prefab.GetComponent<ProductObject>();

                dataController.headerText.text           = po.product.name;
                dataController.linkedPrefab              = prefab;
                dataController.linkedPrefabName          = prefab.name;
                dataController.linkedPrefabDisplayName   = po.product.name;
                // The card image comes from the prefab's UIOfflineProductImage component, not from
                // the product data.
                dataController.productImage.sprite       = dataController.linkedPrefab.GetComponent<UIOfflineProductImage>().OfflineImage;

                // The card gets its own copy of the prefab's type, which is what OnSelectType
                // compares against.
                offlineProduct.AddComponent<GenericProductType>().type = po.GetComponent<GenericProductType>().type;

                productCards.Add(offlineProduct);
            }

            // Counters is the starting filter, so cards of other types start hidden and the header
            // count only covers counters.
            OnSelectType(GenericType.COUNTERS);
        }

        public GameObject GetOfflineProductPrefab(string offlineProductName)
        {
            foreach (GameObject prefab in offlineProducts)
            {
                // Matching ignores case and the first non-null prefab with that name wins; if none
                // match, null is returned.
                if (prefab != null && prefab.name.Equals(offlineProductName, StringComparison.OrdinalIgnoreCase))
                    return prefab;
            }

            return null;
        }

        public void OnSelectType(GenericType type)
        {
            productCount = 0;

            // Example: with three counter cards and two others, selecting counters shows three
            // cards and productCount ends at 3.
            foreach (GameObject go in productCards)
            {
                bool val = (go.GetComponent<GenericProductType>().type == type);

                if (val) productCount++;

                go.SetActive(val);
            }

			foreach (UIGenericProductTypeTab tab in typeTabs)
            {
                // Each tab gets true only when its type matches, so exactly the matching tabs show
                // as active.
                tab.UpdateTabColours(tab.type == type);
            }

            UpdateText();
        }
    }

}
