/*
 * Sets an HDRP camera's background colour from the palette entry named by colorRef, on enable and
 * whenever the palette is populated, and logs the value it applied.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class CameraOverride : ColorOverride
{
    HDAdditionalCameraData cam;

    protected override void SetColor()
    {
        if (cam == null)
        {
            cam = GetComponent<HDAdditionalCameraData>();
        }

        if (cam == null)
        {
            Debug.LogError($"<color=#FFFF00>Cannot find a camera component on {gameObject.name}</color>");
            return;
        }

        Color camColor = GetColor(colorRef);

        // A null colorRef also gives magenta, so colorRef is only dereferenced in the log after
        // this check passes.
        if (camColor != missingColor)
        {
            cam.backgroundColorHDR = camColor;
            Debug.Log($"Camera color set as {camColor} ({colorRef.ColorCategory}:{colorRef.ColorName})", cam.gameObject);
        }
    }

}
