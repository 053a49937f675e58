using System.Collections.Generic;
using UnityEngine;
using DORRATEC;

/// <summary>
/// One drawing in the shopping cart: the drawing's card, how many are ordered, the category image
/// shown beside it and the drawing's products taken out of the order.
/// </summary>
public class ShoppingCartItem
{
    public UISpecDrawingController drawingController;
    public int quantity;
    public Sprite image;
    public Color imageColour;
    public List<string> removedProductIds = new List<string>();
}
