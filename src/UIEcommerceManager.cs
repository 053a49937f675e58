using UnityEngine;
using DORRATEC;

public class UIEcommerceManager : MonoBehaviour
{
    private static UIEcommerceManager instance;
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

    public void AddItemToCart(UISpecDrawingController drawingController, Sprite image, Color imageColour)
    {
    }

    public void UpdateCartItem(UISpecDrawingController drawingController, Sprite image, Color imageColour)
    {
    }

    public void RemoveItemFromCart(string drawingId)
    {
    }

    public bool CheckIfDrawingIsInCart(UISpecDrawingController drawingController)
    {
        return false;
    }

    public void SelectItem(UIEcommerceShoppingCartItem item, bool select)
    {
    }

    public void UpdateItemQuantity(string drawingId, int quantity)
    {
    }

    public void RemoveProductFromItem(UIProductDetailCartItem product, string drawingId)
    {
    }
}
