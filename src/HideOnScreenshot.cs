/*
 * Hides a UI group between ScreenShooter's 2D room-edit screenshot start and end events by setting
 * its CanvasGroup alpha to 0, then back to 1.
 */
using UnityEngine;
using DORRATEC;

[RequireComponent(typeof(CanvasGroup))]
public class HideOnScreenshot : MonoBehaviour
{
    public CanvasGroup canvas;

    private void OnEnable()
    {
        if (canvas == null)
            canvas = GetComponent<CanvasGroup>();

        ScreenShooter.Instance.OnRoomEdit2DScreenshotStart += OnRoomEdit2DScreenshotStart;
        ScreenShooter.Instance.OnRoomEdit2DScreenshotEnd += OnRoomEdit2DScreenshotEnd;
    }

    private void OnDisable()
    {
        // Skips unsubscribing when no ScreenShooter instance exists, which avoids a null reference
        // here.
        if (ScreenShooter.Instance == null)
            return;

        ScreenShooter.Instance.OnRoomEdit2DScreenshotStart -= OnRoomEdit2DScreenshotStart;
        ScreenShooter.Instance.OnRoomEdit2DScreenshotEnd -= OnRoomEdit2DScreenshotEnd;
    }

    protected void OnRoomEdit2DScreenshotStart()
    {
        canvas.alpha = 0;
    }

    protected void OnRoomEdit2DScreenshotEnd()
    {
        canvas.alpha = 1f;
    }
}
