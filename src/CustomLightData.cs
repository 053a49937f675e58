/*
 * Keeps the settings of one custom light and pushes them to an HDRP light and an optional marker
 * image. Every setter changes the settings and then calls UpdateLight, so lightObject must be
 * assigned first.
 */
using DORRATEC;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.HighDefinition;

public class CustomLightData : MonoBehaviour
{
    public HDAdditionalLightData lightObject;
    public RoomDefinition.CustomLight customLight;

    private Image markerImage;

    public void SetMarkerImage(Image image)
    {
        markerImage = image;
        UpdateLight();
    }

    public void SetLightIntensity(float intensity)
    {
        customLight.lightIntensity = intensity;
        UpdateLight();
    }

    public void SetLightTemperature(float temperature)
    {
        customLight.lightTemperature = temperature;
        // Setting a temperature switches the light to temperature mode; SetLightColor switches it
        // back to an explicit colour.
        customLight.lightTemperatureSetting = true;
        UpdateLight();
    }

    public void SetLightColor(Color color)
    {
        customLight.lightColor = color;
        customLight.lightTemperatureSetting = false;
        UpdateLight();
    }

    public void SetCustomLight(RoomDefinition.CustomLight customLight)
    {
        this.customLight = new RoomDefinition.CustomLight(customLight);
        UpdateLight();
    }

    /// <summary>
    /// Intensity is applied in candela. The colour comes from the Kelvin temperature or from the
    /// stored colour, depending on lightTemperatureSetting. The marker is tinted afterwards so it
    /// matches the final light colour.
    /// </summary>
    public void UpdateLight()
    {
        lightObject.SetIntensity(customLight.lightIntensity, LightUnit.Candela);

        if(customLight.lightTemperatureSetting)
        {
            lightObject.color = Mathf.CorrelatedColorTemperatureToRGB(customLight.lightTemperature);
        }
        else
        {
            lightObject.color = customLight.lightColor;
        }

        if(markerImage != null)
        {
            markerImage.color = lightObject.color;
        }

        ReflectionsRendering.Instance.UpdateRenderProbe();
    }
}
