/*
 * Shows one shopping-cart entry built from a drawing: its title, product count, quantity, image
 * and an expandable list of per-product detail rows. Init fills the row and spawns one detail
 * child per product. The buttons and fields then pass deletions, selection, quantity edits and
 * product removals to UIEcommerceManager, using the drawing id stored in id. Removing products
 * keeps productCount and productsDetails in step with the child rows. Showing, hiding or removing
 * details starts a coroutine that settles the nested layout heights again over several frames.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIEcommerceShoppingCartItem : MonoBehaviour
{
    public Image image;
    public TMP_Text titleText;
    public TMP_Text productCountText;
    public TMP_InputField quantityField;
    public TMP_Text priceText;
    public TMP_Text extText;
    public string id;
    public int quantity;
    public int productCount;

    public GameObject selectedImage;
    public bool isSelected;

    [Space(10)]
    [Header("Products Details")]
    public List<UIProductDetailCartItem> productsDetails;
    public GameObject productDetailsPrefab;
    public Transform productDetailsList;
    public RectTransform productDetailsArrow;
    public GameObject productDetailsUnderline;

    /// <summary>
    /// Localized template for the product count label; its "{[amount]}" token is replaced with the
    /// current count each time the label is written.
    /// </summary>
    private LocalizedString productsString = "125 product(s)";

    /// <summary>
    /// Must run before any handler, since id, productCount and the detail rows all come from here.
    /// Each product in the drawing's specProduct list gets one detail row instantiated under
    /// productDetailsList, and that row is given this item so it can later call OnRemoveProduct.
    /// </summary>
    public void Init(ShoppingCartItem cartItem)
    {
        titleText.text = cartItem.drawingController.Drawing.DrawingTitle;
        productCountText.text = productsString;
        productCountText.text = productCountText.text.Replace("{[amount]}", cartItem.drawingController.Drawing.specProduct.Count.ToString());
        productCount = cartItem.drawingController.Drawing.specProduct.Count;
        quantityField.text = cartItem.quantity.ToString();
        priceText.text = "";
        extText.text = "";
        id = cartItem.drawingController.Drawing.DrawingID;
        image.sprite = cartItem.image;
        image.color = cartItem.imageColour;

        productsDetails.Clear();
        foreach (var product in cartItem.drawingController.Drawing.specProduct)
        {
            var detail = Instantiate(productDetailsPrefab, productDetailsList).GetComponent<UIProductDetailCartItem>();
            productsDetails.Add(detail);
            detail.Init(product, this);
        }
    }

    public void OnDeleteButton()
    {
        UIEcommerceManager.Instance.RemoveItemFromCart(id);
    }

    /// <summary>
    /// Flips the selection, while the overload below sets it outright; both mirror the state on
    /// selectedImage and report it to the manager.
    /// </summary>
    public void OnSelectToggle()
    {
        isSelected = !isSelected;
        selectedImage.SetActive(isSelected);
        UIEcommerceManager.Instance.SelectItem(this, isSelected);
    }
    public void OnSelectToggle(bool select)
    {
        isSelected = select;
        selectedImage.SetActive(isSelected);
        UIEcommerceManager.Instance.SelectItem(this, isSelected);
    }

    public void OnEditQuantity(string qty)
    {
        // Text that is no whole number (the field cleared) keeps the quantity and shows it again.
        quantity = int.TryParse(qty, out int newQuantity) ? newQuantity : quantity;
        quantityField.text = quantity.ToString();
        // The manager is told the quantity even when the text was rejected and the value is
        // unchanged.
        UIEcommerceManager.Instance.UpdateItemQuantity(id, quantity);
    }

    /// <summary>
    /// Order matters: the row leaves the list and is destroyed, the manager drops the product, and
    /// only then does the count fall. Removing the last product removes the whole cart item and
    /// returns before the label is rewritten; e.g. with 2 products, one removal shows 1 and the
    /// next removes the item.
    /// </summary>
    public void OnRemoveProduct(UIProductDetailCartItem productToRemove)
    {
        productsDetails.Remove(productToRemove);
        Destroy(productToRemove.gameObject);
        UIEcommerceManager.Instance.RemoveProductFromItem(productToRemove, id);
        productCount--;
        if (productCount < 1)
        {
            UIEcommerceManager.Instance.RemoveItemFromCart(id);
            return;
        }
        productCountText.text = productsString;
        productCountText.text = productCountText.text.Replace("{[amount]}", productCount.ToString());
        StartCoroutine(I_HackyFix());
    }

    public void OnShowProductDetailToggle(bool show)
    {
        productDetailsUnderline.SetActive(!show);
        // An open list turns the arrow 180 degrees about x and hides the underline; closing it
        // restores both.
        productDetailsArrow.localRotation = show ? Quaternion.Euler(180, 0, 0) : Quaternion.identity;
        productDetailsList.parent.gameObject.SetActive(show);
        StartCoroutine(I_HackyFix());
    }

    /// <summary>
    /// Each of the three layout-group flags is flipped once and back again, one step per frame from
    /// the product info panel outward to the parent list, so every flag ends at its starting value.
    /// The two size fitters go to MinSize and end at PreferredSize whatever they were before, and
    /// these changes make the nested layouts recompute their heights.
    /// </summary>
    private IEnumerator I_HackyFix()
    {
        var horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
        var productInfoLayoutGroup = productDetailsList.parent.parent.GetComponent<VerticalLayoutGroup>();
        var verticalLayoutGroup = transform.parent.GetComponent<VerticalLayoutGroup>();
        var cartItemSizeFitter = GetComponent<ContentSizeFitter>();
        var productInfoSizeFitter = productDetailsList.parent.parent.GetComponent<ContentSizeFitter>();

        Debug.Log("<color=magenta>HACKY FIX</color>");
        productInfoLayoutGroup.childForceExpandHeight = !productInfoLayoutGroup.childForceExpandHeight;
        productInfoSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
        yield return new WaitForEndOfFrame();
        horizontalLayoutGroup.childForceExpandHeight = !horizontalLayoutGroup.childForceExpandHeight;
        cartItemSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
        yield return new WaitForEndOfFrame();
        verticalLayoutGroup.childForceExpandHeight = !verticalLayoutGroup.childForceExpandHeight;
        yield return new WaitForEndOfFrame();

        productInfoLayoutGroup.childForceExpandHeight = !productInfoLayoutGroup.childForceExpandHeight;
        productInfoSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        yield return new WaitForEndOfFrame();
        horizontalLayoutGroup.childForceExpandHeight = !horizontalLayoutGroup.childForceExpandHeight;
        cartItemSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        yield return new WaitForEndOfFrame();
        verticalLayoutGroup.childForceExpandHeight = !verticalLayoutGroup.childForceExpandHeight;
    }

}
