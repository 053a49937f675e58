using UnityEngine;
using DORRATEC;

/// <summary>
/// One drawing in the shopping cart: the drawing's card, how many are ordered and the category
/// image shown beside it.
/// </summary>
public class ShoppingCartItem
{
    public UISpecDrawingController drawingController;
    public int quantity;
    public Sprite image;
    public Color imageColour;
}
