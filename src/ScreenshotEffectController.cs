/*
 * Holds parameterless actions for a screenshot effect: showing or hiding the parent object of the
 * screenshot image rather than the image itself, playing the capture sound, and deactivating this
 * component's own object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScreenshotEffectController : MonoBehaviour
{
    public Image img;
    public TextMeshProUGUI path;
    public AudioSource screenshotSound;

    public void TurnScreenshotImgOn()
    {
        img.transform.parent.gameObject.SetActive(true);
    }

    public void TurnScreenshotImgOff()
    {
        img.transform.parent.gameObject.SetActive(false);
    }

    public void PlayScreenShotClip()
    {
        screenshotSound.Play();
    }

    public void TurnObjectOff()
    {
        this.gameObject.SetActive(false);
    }
}
