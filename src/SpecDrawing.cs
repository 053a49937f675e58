/*
 * Holds serializable data for one drawing: its ID, title and product quantity, all kept as
 * strings, plus a list of nested SpecProduct entries, each with an icon texture, ID, name, number
 * and category. Unity serializes the private backing fields marked SerializeField, so their values
 * show in the Inspector and are saved with the object that holds them, while the public properties
 * give plain get and set access. SetDrawing and SetProduct each fill all of their class's fields
 * in one call, and neither touches the product list, which callers fill themselves.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpecDrawing
{
    [SerializeField] private string drawingID;
    public string DrawingID
    {
        get { return drawingID; }
        set { drawingID = value; }
    }

    [SerializeField] private string drawingTitle;
    public string DrawingTitle
    {
        get { return drawingTitle ; }
        set { drawingTitle = value; }
    }

    /// <summary>
    /// The quantity is stored as text, so any arithmetic on it needs the caller to parse it first.
    /// </summary>
    [SerializeField] private string drawingProductQuantity;
    public string DrawingProductQuantity
    {
        get { return drawingProductQuantity; }
        set { drawingProductQuantity = value; }
    }

    [System.Serializable]
    
    public class SpecProduct
    {
        [SerializeField] private Texture2D imageIcon;        
        public Texture2D ImageIcon
        {
            get { return imageIcon; }
            set { imageIcon = value; }
        }

        [SerializeField] private string productID;
        public string ProductID
        {
            get { return productID; }
            set { productID = value; }
        }

        [SerializeField] private string productName;
        public string ProductName
        {
            get { return productName; }
            set { productName= value; }
        }

        [SerializeField] private string productNumber;
        public string  ProductNumber
        {
            get { return productNumber; }
            set { productNumber= value; }
        }

        [SerializeField] private string productCategory;
        public string ProductCategory
        {
            get { return productCategory; }
            set { productCategory= value; }
        }

        public void SetProduct (string prodID, Texture2D imgIcon, string prodName, string prodNo, string prodCategory)
        {
            ImageIcon = imgIcon;
            ProductID = prodID;
            ProductName = prodName;
            ProductNumber = prodNo;
            ProductCategory = prodCategory;
        }
    }
    /// <summary>
    /// Public, so Unity serializes it without SerializeField; SetDrawing leaves it unchanged.
    /// </summary>
    public List<SpecProduct> specProduct;

    public void SetDrawing(string drawID, string drawTitle, string drawProdQty)
    {
        DrawingID = drawID; 
        DrawingTitle = drawTitle;
        DrawingProductQuantity = drawProdQty;
    }
}
