/*
 * Guest login pop-up that is shown and hidden by toggling its CanvasGroup's alpha, interactivity
 * and raycast blocking, so the object stays active while invisible.
 */
using UnityEngine;

public class UIGuestLogin : MonoBehaviour
{
    private static UIGuestLogin instance = null;

    public static UIGuestLogin Instance
    {
        get
        {
            if (instance == null)
            {
                // Looks the instance up once in the scene and caches it for later calls.
                instance = FindObjectOfType<UIGuestLogin>();
            }
            return instance;
        }
    }

    public CanvasGroup canvas;

    public void InitPopUp()
    {
        canvas.alpha = 1;
        canvas.interactable = true;
        canvas.blocksRaycasts = true;
    }

    public void SignUp()
    {
    }

    public void ClosePopUp()
    {
        canvas.alpha = 0;
        canvas.interactable = false;
        canvas.blocksRaycasts = false;
    }
}
