/*
 * Shared tooltip that deactivates itself on load and is shown by tooltip controllers. It fades out
 * once the mouse moves more than 20 pixels from where it was when the tooltip appeared. Hiding
 * sets an animator flag, and OnFadeOut finishes by deactivating the object. While a room-edit 2D
 * screenshot runs, the tooltip is moved to a fixed position and put back afterwards.
 */
using UnityEngine;
using DORRATEC;

public class UITooltip : MonoBehaviour
{
    public static UITooltip instance;
    public float delayBeforeTooltip = 1f; //Delay in seconds so it doesn't show up immediately when hovering over an UI element

    [HideInInspector]
    public TMPro.TMP_Text tooltipText;

    Vector2 prevMousePos;
    private Animator anim;
    bool isFadingOut;
    Vector3 pos;

    void Awake()
    {
        instance = this;
        anim = GetComponent<Animator>();

        tooltipText = GetComponentInChildren<TMPro.TMP_Text>();
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Baseline for the 20-pixel movement check in LateUpdate.
        prevMousePos = Input.mousePosition;
        anim.SetBool("FadeOut", false);

        ScreenShooter.Instance.OnRoomEdit2DScreenshotStart += OnScreenshot2DEditStart;
        ScreenShooter.Instance.OnRoomEdit2DScreenshotEnd += OnScreenshot2DEditEnd;
    }

    private void OnDisable()
    {
        if (ScreenShooter.Instance != null)
        {
            ScreenShooter.Instance.OnRoomEdit2DScreenshotStart -= OnScreenshot2DEditStart;
            ScreenShooter.Instance.OnRoomEdit2DScreenshotEnd -= OnScreenshot2DEditEnd;
        }
    }

    void LateUpdate()
    {
        Vector2 currentMousePos = Input.mousePosition;

        // if mouse moves to different area
        if ((prevMousePos - currentMousePos).magnitude > 20 && !isFadingOut)
        {
            Hide();
        }
    }

    public void OnFadeOut()
    {
        // Clearing the flag lets the next Hide start a fade again.
        isFadingOut = false;
        gameObject.SetActive(false);
    }


    public void Hide()
    {
        // Prevents restarting the fade while one is already running.
        if (isFadingOut)
            return;
        // Hide the tooltip
        anim.SetBool("FadeOut", true);
        isFadingOut = true;
    }

    protected void OnScreenshot2DEditStart()
    {
        // Stores the position so the end handler can restore it.
        pos = transform.position;
        transform.position = new Vector3(1000, 1000, 0);
    }

    protected void OnScreenshot2DEditEnd()
    {
        transform.position = pos;
    }
}
