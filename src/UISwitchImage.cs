/*
 * Shows or hides one image to match a flag set through ShowImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISwitchImage : MonoBehaviour
{
    public bool active;

    public Image activeImage;

    private void UpdateImage()
    {
        activeImage.enabled = active;
    }

    public void ShowImage(bool show)
    {
        active = show;
        UpdateImage();
    }
}
