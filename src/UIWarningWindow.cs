/*
 * A configurable modal warning. Init puts the title and message into centred or left-aligned text
 * depending on whether an icon and an image are shown, and hides unused images by making them
 * fully transparent. Continue invokes OnWarningWindowContinue and then runs the cancel path, which
 * invokes OnWarningWindowClosed and deactivates the window.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIWarningWindow : MonoBehaviour
{
    public TextMeshProUGUI CenterTitle, LeftAlignedTitle, CenteredMessage, LeftAlignedMessage, ContinueButtonText;
    public Button CancelButton;
    public int CancelButtonOffset;
    public Image WarningIcon, MainImage;
    public Action OnWarningWindowContinue;
    public Action OnWarningWindowClosed;

    /// <summary>
    /// Fully transparent white hides an image without disabling it.
    /// </summary>
    Color inactiveColor = new Color(1, 1, 1, 0);
    Color imageColor = Color.white;
    Color warningImageColor = new Color(1f, 0.77f, 0.6f);

    public void Init(string title, string message, string buttonText, bool showWarningIcon, Sprite image = null)
    {
        ContinueButtonText.text = buttonText;
        // Empty button text puts the cancel button at x = 0; otherwise x becomes
        // CancelButtonOffset. Y and z are kept.
        CenterCancelButton(String.IsNullOrEmpty(buttonText));

        if (showWarningIcon)
        {
            CenterTitle.text = string.Empty;
            LeftAlignedTitle.text = title;
            WarningIcon.color = warningImageColor;
        }
        else
        {
            CenterTitle.text = title;
            LeftAlignedTitle.text = string.Empty;
            WarningIcon.color = inactiveColor;
        }

        // With an image, the message is left-aligned beside it. The sprite is only replaced when
        // one is passed, so a hidden image keeps its previous sprite.
        if (image == null)
        {
            LeftAlignedMessage.text = string.Empty;
            CenteredMessage.text = message;
            MainImage.color = inactiveColor;
        }
        else
        {
            LeftAlignedMessage.text = message;
            CenteredMessage.text = string.Empty;
            MainImage.color = imageColor;
            MainImage.sprite = image;
        }
    }

    /// <summary>
    /// Closed also fires after Continue, so listeners on Closed run for both buttons.
    /// </summary>
    public void OnContinueButtonClicked()
    {
        OnWarningWindowContinue?.Invoke();
        OnCancelButtonClicked();
    }

    public void OnCancelButtonClicked()
    {
        OnWarningWindowClosed?.Invoke();
        gameObject.SetActive(false);
    }

    void CenterCancelButton(bool centered)
    {
        if (centered)
        {
            CancelButton.transform.localPosition = new Vector3(0, CancelButton.transform.localPosition.y, CancelButton.transform.localPosition.z);
            return;
        }

        CancelButton.transform.localPosition = new Vector3(CancelButtonOffset, CancelButton.transform.localPosition.y, CancelButton.transform.localPosition.z);
    }
}
