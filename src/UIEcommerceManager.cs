using System.Collections.Generic;
using UnityEngine;
using DORRATEC;

/// <summary>
/// The shopping cart of drawings: one row per drawing added from its My Spec card, with the
/// quantity ordered and the drawing's products, any of which can be taken out of the order.
/// </summary>
public class UIEcommerceManager : MonoBehaviour
{
    private static UIEcommerceManager instance;

    /// <summary>
    /// Found lazily through the scene search and then cached; the result is null if no instance
    /// exists.
    /// </summary>
    public static UIEcommerceManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIEcommerceManager>();
            }
            return instance;
        }
    }

    public GameObject cartItemPrefab;
    public Transform cartItemsList;

    /// <summary>
    /// The drawings in the cart, and each one's row, in the order they were added.
    /// </summary>
    public List<ShoppingCartItem> cartItems = new List<ShoppingCartItem>();
    public List<UIEcommerceShoppingCartItem> cartItemRows = new List<UIEcommerceShoppingCartItem>();

    /// <summary>
    /// The rows whose select toggle is on.
    /// </summary>
    public List<UIEcommerceShoppingCartItem> selectedItems = new List<UIEcommerceShoppingCartItem>();

    /// <summary>
    /// Puts a drawing in the cart, one of it, shown with its card's category image; a drawing
    /// already in the cart is refreshed instead.
    /// </summary>
    public void AddItemToCart(UISpecDrawingController drawingController, Sprite image, Color imageColour)
    {
        if (CheckIfDrawingIsInCart(drawingController))
        {
            UpdateCartItem(drawingController, image, imageColour);
            return;
        }

        var cartItem = new ShoppingCartItem { drawingController = drawingController, quantity = 1, image = image, imageColour = imageColour };
        cartItems.Add(cartItem);
        cartItemRows.Add(CreateRow(cartItem));

        drawingController.UpdateCartStatus(true);
        UpdateCartCount();
    }

    /// <summary>
    /// Rebuilds a drawing's row from the drawing as it is now (after the drawing editor saved it),
    /// keeping the quantity ordered.
    /// </summary>
    public void UpdateCartItem(UISpecDrawingController drawingController, Sprite image, Color imageColour)
    {
        int index = IndexOf(drawingController.Drawing.DrawingID);
        if (index < 0)
        {
            return;
        }

        var cartItem = cartItems[index];
        cartItem.drawingController = drawingController;
        cartItem.image = image;
        cartItem.imageColour = imageColour;
        cartItem.removedProductIds.Clear();

        // A row's Init runs once, so the row is replaced rather than initialised again.
        selectedItems.Remove(cartItemRows[index]);
        Destroy(cartItemRows[index].gameObject);
        cartItemRows[index] = CreateRow(cartItem);

        drawingController.UpdateCartStatus(true);
    }

    public void RemoveItemFromCart(string drawingId)
    {
        int index = IndexOf(drawingId);
        if (index < 0)
        {
            return;
        }

        var drawingController = cartItems[index].drawingController;
        selectedItems.Remove(cartItemRows[index]);
        Destroy(cartItemRows[index].gameObject);
        cartItems.RemoveAt(index);
        cartItemRows.RemoveAt(index);

        // The card is gone when its drawing was deleted.
        if (drawingController != null)
        {
            drawingController.UpdateCartStatus(false);
        }
        UpdateCartCount();
    }

    public bool CheckIfDrawingIsInCart(UISpecDrawingController drawingController)
    {
        return IndexOf(drawingController.Drawing.DrawingID) >= 0;
    }

    public void SelectItem(UIEcommerceShoppingCartItem item, bool select)
    {
        if (select && !selectedItems.Contains(item))
        {
            selectedItems.Add(item);
        }
        else if (!select)
        {
            selectedItems.Remove(item);
        }
    }

    public void UpdateItemQuantity(string drawingId, int quantity)
    {
        int index = IndexOf(drawingId);
        if (index >= 0)
        {
            cartItems[index].quantity = quantity;
        }
    }

    /// <summary>
    /// Takes one of a drawing's products out of the order; the drawing itself keeps it.
    /// </summary>
    public void RemoveProductFromItem(UIProductDetailCartItem product, string drawingId)
    {
        int index = IndexOf(drawingId);
        if (index >= 0)
        {
            cartItems[index].removedProductIds.Add(product.productId);
        }
    }

    private UIEcommerceShoppingCartItem CreateRow(ShoppingCartItem cartItem)
    {
        var row = Instantiate(cartItemPrefab, cartItemsList).GetComponent<UIEcommerceShoppingCartItem>();
        row.Init(cartItem);
        return row;
    }

    private int IndexOf(string drawingId)
    {
        return cartItems.FindIndex(x => x.drawingController.Drawing.DrawingID == drawingId);
    }

    private void UpdateCartCount()
    {
        UIManager.Instance.UpdateShoppingCartCount(cartItems.Count.ToString());
    }
}
