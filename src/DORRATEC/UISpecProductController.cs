/*
 * Shows one product of a drawing. Selecting it opens the product detail card for its drawing and
 * product ids, and hovering toggles the underline on the product name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;

namespace DORRATEC
{
public class UISpecProductController : MonoBehaviour
{
    public Image imageIcon;
    public TextMeshProUGUI productName;
    public TextMeshProUGUI productNumber;
    public TextMeshProUGUI productCategory;
    public string productId;
    public string drawingId;

    public void SpecProductSelected()
    {
        UIManager.Instance.ShowProductDetailCard(true, drawingId, productId);
    }

    public void SpecProductNameUnderlineAsHovered(bool underline)
    {
        if (underline)
        {
            productName.fontStyle |= FontStyles.Underline;
        }
        else
        {
            // XOR flips the underline bit, so this clears an underline added by a preceding hover.
            productName.fontStyle ^= FontStyles.Underline;
        }
    }
}
}
