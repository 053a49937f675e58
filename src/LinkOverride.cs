/*
 * Replaces a placeholder phrase in a TextMesh Pro label or input field with one white-label value
 * chosen by link type. The value is applied on enable if the palette is already loaded, otherwise
 * when the palette-populated event fires, and the handler is removed on disable. Because the
 * phrase is replaced in place, a later call finds nothing to replace unless the new value itself
 * contains the phrase.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class LinkOverride : MonoBehaviour
{

    public linkType LinkType;
    /// <summary>
    /// The text searched for in the component's current text; string.Replace matches it
    /// case-sensitively.
    /// </summary>
    public string overrideThisPhrase = "Visual Spec Builder";
    public TMPro.TextMeshProUGUI tmpro;
    public TMPro.TMP_InputField tmpInput;
    #region Color Variants

    private void OnEnable()
    {
        if (WhiteLabelConfig.ColorPaletteExists)
        {
            setName();
        }

        WhiteLabelConfig.OnColorPalletePopulated += setName;

    }

    private void OnDisable()
    {
        WhiteLabelConfig.OnColorPalletePopulated -= setName;
    }

    protected void setName()
    {

        if (!WhiteLabelConfig.ColorPaletteExists)
        {
            return;
        }

        string stringValue;

        switch (LinkType)
        {
            case linkType.originalSite:
                // An empty or missing value for the chosen type leaves the text unchanged rather
                // than replacing the phrase with nothing.
                if (string.IsNullOrEmpty(WhiteLabelConfig.FooterHomeLink))
                {
                    return;
                }
                stringValue = WhiteLabelConfig.FooterHomeLink;

                break;
            case linkType.copyright:
                if (string.IsNullOrEmpty(WhiteLabelConfig.FooterCopyright))
                {
                    return;
                }
                stringValue = WhiteLabelConfig.FooterCopyright;

                break;
            case linkType.privacyPolicy:
                if (string.IsNullOrEmpty(WhiteLabelConfig.FooterPrivacyLink))
                {
                    return;
                }
                stringValue = WhiteLabelConfig.FooterPrivacyLink;

                break;
            case linkType.termsOfService:
                if (string.IsNullOrEmpty(WhiteLabelConfig.FooterTermsLink))
                {
                    return;
                }
                stringValue = WhiteLabelConfig.FooterTermsLink;

                break;
            case linkType.supportEmail:
                if (string.IsNullOrEmpty(WhiteLabelConfig.SupportEmail))
                {
                    return;
                }
                stringValue = WhiteLabelConfig.SupportEmail;

                break;
            // Reached only for values outside the five named link types, which fall back to the
            // title.
            default:
                stringValue = WhiteLabelConfig.Title;

                break;

        }
        // Components not assigned in the Inspector are looked up on this GameObject; when both
        // exist, both receive the replacement.
        if (tmpro == null)
        {
            tmpro = GetComponent<TMPro.TextMeshProUGUI>();
        }
        if (tmpInput == null)
        {
            tmpInput =  GetComponent<TMPro.TMP_InputField>();
        }
        if (tmpro == null && tmpInput == null)
        {
            Debug.LogError("Cannot find a text component on " + gameObject.name);
            return;
        }
        if (tmpro != null)
        {
            tmpro.text = tmpro.text.Replace(overrideThisPhrase, stringValue);
        }
        if (tmpInput != null)
        {
            tmpInput.text = tmpInput.text.Replace(overrideThisPhrase, stringValue);
        }

    }


    #endregion
    /// <summary>
    /// Reset runs in the editor when the component is added or reset, filling the text references
    /// so they are saved with the object.
    /// </summary>
    private void Reset()
    {
        
        if (tmpro == null)
        {
            tmpro = GetComponent<TMPro.TextMeshProUGUI>();
        }
        if (tmpInput == null)
        {
            tmpInput = GetComponent<TMPro.TMP_InputField>();
        }
        if (tmpro == null && tmpInput == null)
        {
            Debug.LogError("Cannot find a text component on " + gameObject.name);
            return;
        }
    }
    public enum linkType
    {
        originalSite,
        termsOfService,
        privacyPolicy,
        copyright,
        supportEmail
    }

}
