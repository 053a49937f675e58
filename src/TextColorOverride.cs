/*
 * Applies the palette color referenced by colorRef to this object's TextMeshProUGUI text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextColorOverride : ColorOverride
{

    TextMeshProUGUI text;

    protected override void SetColor()
    {
        if (text == null)
        {
            text = GetComponent<TextMeshProUGUI>();
        }
        if (text == null)
        {
            Debug.LogError("<color=#FFFF00>Cannot find a TextMeshProUGUI component on " + gameObject.name + "</color>");
            return;
        }
        Color c = GetColor(colorRef);
        // A result equal to missingColor counts as no palette color, so the current text color is
        // kept.
        if (c != missingColor)
        {
            text.color = c;
        }


    }
}
