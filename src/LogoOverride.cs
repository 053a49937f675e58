/*
 * Sets this object's Image to a sprite built from the white-label logo once the palette is
 * available, either on enable or when the palette-populated event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class LogoOverride : MonoBehaviour
{
    public bool useWhiteVariant;
    Image img;

    #region Color Variants

    private void OnEnable()
    {
        if (WhiteLabelConfig.ColorPaletteExists)
        {
            setImage();
        }

        WhiteLabelConfig.OnColorPalletePopulated += setImage;

    }

    private void OnDisable()
    {
        WhiteLabelConfig.OnColorPalletePopulated -= setImage;
    }

    protected void setImage()
    {

        if (!WhiteLabelConfig.ColorPaletteExists)
        {
            return;
        }
        // With no regular logo nothing changes, even if a white variant exists; the white one is
        // used only when requested and present.
        if (WhiteLabelConfig.logo == null)
        {
            return;
        }
        if (img == null)
        {
            img = GetComponent<Image>();
        }
        if (img == null)
        {
            Debug.LogError("Cannot find an image component on " + gameObject.name);
            return;
        }
        if (useWhiteVariant && WhiteLabelConfig.logoWhite != null)
        {
            Rect r = new Rect(0, 0, WhiteLabelConfig.logoWhite.width, WhiteLabelConfig.logoWhite.height);
            // Each call creates a new sprite covering the whole texture, pivoted at its centre, at
            // 100 pixels per unit.
            img.sprite = Sprite.Create(WhiteLabelConfig.logoWhite, r, new Vector2(.5F, .5F), 100f);
        }
        else
        {
            Rect r = new Rect(0, 0, WhiteLabelConfig.logo.width, WhiteLabelConfig.logo.height);
            img.sprite = Sprite.Create(WhiteLabelConfig.logo, r, new Vector2(.5F, .5F), 100f);
        }

    }


    #endregion
}
