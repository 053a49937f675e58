/*
 * Swaps a placeholder phrase in a TextMesh Pro label or input field for the white-label title,
 * applying it on enable when the palette is loaded or when the populated event fires.
 */
using UnityEngine;
using DORRATEC;

public class NameOverride : MonoBehaviour
{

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

        // An empty title leaves the text untouched; once replaced the phrase is gone, so repeated
        // calls change nothing unless the title contains it.
        if (string.IsNullOrEmpty(WhiteLabelConfig.Title))
        {
            return;
        }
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
        if (tmpro != null)
        {
            tmpro.text = tmpro.text.Replace(overrideThisPhrase, WhiteLabelConfig.Title);
        }
        if (tmpInput != null)
        {
            tmpInput.text = tmpInput.text.Replace(overrideThisPhrase, WhiteLabelConfig.Title);
        }
    }

    /// <summary>
    /// Public wrapper so the replacement can be triggered from UnityEvents or other scripts.
    /// </summary>
    public void SetName(){
        setName();
    }

    #endregion
    /// <summary>
    /// Editor callback run when the component is added or reset, caching the text components it
    /// finds.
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

}
