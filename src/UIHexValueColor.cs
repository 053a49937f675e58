/*
 * Live preview for a typed hex colour. An empty field greys out the swatch and disables its
 * button. Any text is parsed as an HTML colour and pushed to the swatch and to paintSelector's
 * paint colour and tile.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHexValueColor : MonoBehaviour
{
    public TMP_InputField iField;
    public Image outputDisplay;
    public UIPaintSelector paintSelector;

    private void OnEnable()
    {
        iField.text = "";
    }

    public void HexDisplay()
    {
        //no text entry
        if (string.IsNullOrEmpty(iField.text))
        {
            outputDisplay.GetComponent<Button>().interactable = false;
            outputDisplay.color = new Color(.5f, .5f, .5f);
        }
        else
        {
            //has text entry
            outputDisplay.GetComponent<Button>().interactable = true;

            Color hexColor = new Color();
            string hexValue = iField.text;
            // Input works with or without '#'; for example, "FF8800" becomes "#FF8800".
            if (!hexValue.StartsWith("#")) hexValue = "#" + hexValue;

            ColorUtility.TryParseHtmlString(hexValue, out hexColor);
            outputDisplay.color = hexColor;
            paintSelector.paintColour = hexColor;
            paintSelector.paintTileObject.color = hexColor;
        }
    }
}
