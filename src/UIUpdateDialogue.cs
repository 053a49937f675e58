/*
 * Shows a blocking update-required dialogue with a link that underlines on hover and opens on
 * click.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIUpdateDialogue : MonoBehaviour
{
    public Image bg;
    public TextMeshProUGUI title;
    public CanvasGroup canvas;

    public TextMeshProUGUI DownloadAtText;
    public TextMeshProUGUI LinkBox;
    public Image updateNowPnl;

    LocalizedString updateRequired = "Update Required";
    LocalizedString tryRefreshing = "Try refreshing your browser page";

    private static UIUpdateDialogue instance;

    /// <summary>
    /// Found on first access and cached; returns null if no such object is in the scene.
    /// </summary>
    public static UIUpdateDialogue Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIUpdateDialogue>();
            }
            return instance;
        }
    }

    public void UpdateRequired(string updateLink)
    {
        updateNowPnl.enabled = true;
        // Full alpha plus raycast blocking makes the dialogue visible and stops clicks from
        // reaching UI behind it.
        canvas.alpha = 1;
        canvas.blocksRaycasts = true;
        canvas.interactable = true;
        title.text = updateRequired;
        bg.color = Color.black;
        Init(updateLink);
    }

    public void Init(string standaloneLink)
    {
        LinkBox.text = standaloneLink;
    }

    public void OnHoverLink()
    {
        LinkBox.fontStyle = FontStyles.Underline;
    }

    public void onExitHoverLink()
    {
        // After OnHoverLink the style is underline only, so XOR clears that bit and returns the
        // text to normal; if the bit was not set, XOR would add it.
        LinkBox.fontStyle ^= FontStyles.Underline;
    }

    public void LinkClicked()
    {
        // Opens whatever text the link box holds, as set by Init.
        Application.OpenURL(LinkBox.text);
    }
}
