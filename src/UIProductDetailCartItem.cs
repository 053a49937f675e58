/*
 * A shopping cart row for one product. Init builds a sprite from the product's icon texture, shows
 * the product name, and fills a details block with the product number, the brand looked up through
 * RemoteDataService and a localised price label. It keeps the owning cart item so that the delete
 * button removes this row through it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SpecDrawing;
using DORRATEC.NetworkService;
using I2.Loc;

public class UIProductDetailCartItem : MonoBehaviour
{
    public UIEcommerceShoppingCartItem shoppingCartItem;
    public string productId;
    public Image productImage;
    public TMP_Text productNameText;
    public TMP_Text productDetailsText;

    /// <summary>
    /// Casting to string in Init resolves the translation for the language active at that moment.
    /// </summary>
    private LocalizedString priceWithOptionsString = "Price with options:";

    public void Init(SpecProduct specProduct, UIEcommerceShoppingCartItem cartItem)
    {
        // The sprite covers the whole texture, with a centred pivot and 100 pixels per unit.
        Rect rect = new Rect(0, 0, specProduct.ImageIcon.width, specProduct.ImageIcon.height);
        Sprite icon = Sprite.Create(specProduct.ImageIcon, rect, new Vector2(0.5f, 0.5f), 100);
        string detailsText = specProduct.ProductNumber + "\n" + RemoteDataService.Instance.GetProductResultFromSpec(specProduct.ProductID).brand + "\n" + (string)priceWithOptionsString;

        shoppingCartItem = cartItem;
        productId = specProduct.ProductID;
        productImage.sprite = icon;
        productNameText.text = specProduct.ProductName;
        productDetailsText.text = detailsText;
    }

    public void OnDeleteButton()
    {
        shoppingCartItem.OnRemoveProduct(this);
    }
}
