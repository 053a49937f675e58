using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is an Override mangaer class that sets the appropriate color value on ui elements that need it.
/// It should be on the prefab itself and quieried by the UI manager to get the correct values
/// </summary>
[RequireComponent(typeof(Image))]
public class ImageColorOverride : ColorOverride
{
    private Image img;
    /// <summary>
    /// When true only RGB is taken from the palette, so fades or transparency set on the image are
    /// kept.
    /// </summary>
    public bool maintainAlpha = true;

    protected override void SetColor()
    {
        if (img == null)
        {
            img = GetComponent<Image>();
        }

        if (img == null)
        {
            Debug.LogError($"<color=#FFFF00>Cannot find an image component on {gameObject.name}</color>");
            return;
        }

        Color imgColor = GetColor(colorRef);

        if (imgColor != missingColor)
        {
            if (!maintainAlpha) 
                img.color = imgColor;
            else
                img.color = new Color(imgColor.r, imgColor.g, imgColor.b, img.color.a);
        }
    }
}
