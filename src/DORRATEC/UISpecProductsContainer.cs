/*
 * Marks a products container with the id of its drawing.
 */
using UnityEngine;

namespace DORRATEC
{
public class UISpecProductsContainer : MonoBehaviour
{
    public string drawingID;
    public void SelectedDrawingProductsContainer() { }
}
}
