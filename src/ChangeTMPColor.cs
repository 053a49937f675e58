/*
 * Switches the TextMeshPro text on this object to the ColorSchema primaryMain color when selected,
 * and to black when unselected.
 */
using TMPro;
using UnityEngine;

public class ChangeTMPColor : MonoBehaviour
{
    TextMeshProUGUI text;

    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    public void Selected()
    {
        text.color = DORRATEC.ColorSchema.Instance.GetColor(DORRATEC.PaletteSchema.primaryMain);
    }

    public void Unselected()
    {
        text.color = Color.black;
    }
}
