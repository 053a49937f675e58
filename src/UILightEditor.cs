/*
 * Panel for editing a placed light's CustomLightData. SetLight loads the light's values into the
 * controls and takes a snapshot of them; slider and hex-field callbacks then write each change to
 * the light immediately. Save hides the panel and hands the light's object to
 * MeshCreator.instance.AddWallDecor, while Cancel writes the snapshot back before hiding.
 * Callbacks do nothing until SetLight has been given a light.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UILightEditor : MonoBehaviour
{
    /// <summary>
    /// Set only by SetLight, and null until then.
    /// </summary>
    private CustomLightData lightToEdit;

    [Header("Light Intensity")]
    public Slider lightIntensitySlider;
    [Space(5)]
    public Vector2 lightIntensityRange;

    [Header("Light Temperature")]
    [Space(10)]
    public TMP_Text lightTemperatureValueText;
    public GameObject lightTemperatureNamePanel;
    public TMP_Text lightTemperatureNameText;
    public Slider lightTemperatureSlider;
    [Space(5)]
    public Vector2 lightTemperatureRange;

    [Header("Light Color")]
    [Space(10)]
    public TMP_InputField lightColorField;
    public Image lightColorImage;

    [Header("Temperature Gradient")]
    [Space(10)]
    public Image lightTemperatureGradient;
    public Color lightTemperatureMin;
    public Color lightTemperatureMid;
    public Color lightTemperatureMax;

    // Initial Values
    private float initialIntensity;
    private float initialTemperature;
    private Color initialColor;
    /// <summary>
    /// True when the light uses a colour temperature and false when it uses an explicit colour; it
    /// decides which initial value is captured and restored.
    /// </summary>
    private bool initialTemperatureSetting;

    private void Awake()
    {
        // Init sliders
        lightIntensitySlider.minValue = lightIntensityRange.x;
        lightIntensitySlider.maxValue = lightIntensityRange.y;
        lightTemperatureSlider.minValue = lightTemperatureRange.x;
        lightTemperatureSlider.maxValue = lightTemperatureRange.y;

        // The gradient material is copied so that setting its three colours does not change the
        // shared material other Images may use.
        Material mat = new Material(lightTemperatureGradient.material);
        mat.SetColor("_ColourLeft", lightTemperatureMin);
        mat.SetColor("_ColourMid", lightTemperatureMid);
        mat.SetColor("_ColourRight", lightTemperatureMax);
        lightTemperatureGradient.material = mat;
    }

    public void SetLight(GameObject lightObj)
    {
        if (lightObj == null)
        {
            return;
        }

        // Get data
        lightToEdit = lightObj.GetComponent<CustomLightData>();

        // Get and set intensity
        initialIntensity = lightToEdit.customLight.lightIntensity;
        lightIntensitySlider.value = lightToEdit.customLight.lightIntensity;

        // Get and set temperature/colour
        initialTemperatureSetting = lightToEdit.customLight.lightTemperatureSetting;
        // Only the active mode's value is captured, and the other mode's display is blanked: the
        // hex field in temperature mode, the temperature readout in colour mode.
        if (initialTemperatureSetting)
        {
            initialTemperature = lightToEdit.customLight.lightTemperature;
            lightTemperatureSlider.value = lightToEdit.customLight.lightTemperature;
            lightColorField.text = "";
        }
        else
        {
            // The hex string has six digits, no '#' and no alpha; for example, pure red gives
            // "FF0000".
            string hexValue = ColorUtility.ToHtmlStringRGB(lightToEdit.customLight.lightColor);
            lightColorField.text = hexValue;
            initialColor = lightToEdit.customLight.lightColor;
            lightTemperatureValueText.text = "";
        }
    }

    public void OnIntensitySliderEdit(float value)
    {
        if (lightToEdit == null)
        {
            return;
        }

        // Set data
        lightToEdit.SetLightIntensity(value);
    }

    // Adjust temperature of light
    public void OnTemperatureSliderEdit(float value)
    {
        if (lightToEdit == null)
        {
            return;
        }

        // The value is floored for the light and the readout; for example, 3499.7 becomes 3499 and
        // shows "3499K".
        int temperature = Mathf.FloorToInt(value);

        // Set data
        lightToEdit.SetLightTemperature(temperature);

        // Set Temperature Value Text
        lightTemperatureValueText.text = temperature.ToString() + "K";

        // Set Temperature Name Text
        LocalizedString temperatureString = "";

        // Names cover open bands of 150 K on either side of 6500, 5000, 4100, 3500 and 2700. The
        // tests use the raw float, so 6350.5 shows Daylight with a readout of 6350K, while exactly
        // 6350 or 3000 hides the name panel.
        if ((value > 6350) && (value < 6650))
        {
            temperatureString = "Daylight";
            lightTemperatureNameText.text = temperatureString;
            lightTemperatureNamePanel.SetActive(true);
        }
        else if ((value > 4850) && (value < 5150))
        {
            temperatureString = "Natural White";
            lightTemperatureNameText.text = temperatureString;
            lightTemperatureNamePanel.SetActive(true);
        }
        else if ((value > 3950) && (value < 4250))
        {
            temperatureString = "Cool White";
            lightTemperatureNameText.text = temperatureString;
            lightTemperatureNamePanel.SetActive(true);
        }
        else if ((value > 3350) && (value < 3650))
        {
            temperatureString = "Warm White";
            lightTemperatureNameText.text = temperatureString;
            lightTemperatureNamePanel.SetActive(true);
        }
        else if ((value > 2550) && (value < 2850))
        {
            temperatureString = "Soft White";
            lightTemperatureNameText.text = temperatureString;
            lightTemperatureNamePanel.SetActive(true);
        }
        else
        {
            lightTemperatureNamePanel.SetActive(false);
        }
    }

    // Enter hex code for light colour
    public void OnColorFieldEdit(string value)
    {
        if (lightToEdit == null)
        {
            return;
        }

        // no text entry
        if (string.IsNullOrEmpty(value))
        {
            // Clearing the field only resets the swatch to white; the light keeps its last colour.
            lightColorImage.color = Color.white;
        }
        else
        {
            //has text entry
            lightColorImage.GetComponent<Button>().interactable = true;

            Color hexColor = new Color();
            string hexValue = value;
            // Accepts input with or without '#', the same way UIHexValueColor does.
            if (!hexValue.StartsWith("#")) hexValue = "#" + hexValue;

            ColorUtility.TryParseHtmlString(hexValue, out hexColor);
            lightColorImage.color = hexColor;

            // Set data
            lightToEdit.SetLightColor(hexColor);
        }
    }

    public void OnSaveButton()
    {
        // Saving keeps the live edits as they are; no snapshot is applied.
        gameObject.SetActive(false);

        MeshCreator.instance.AddWallDecor(lightToEdit.gameObject);
    }

    public void OnCancelButton()
    {
        // With no light loaded, there is nothing to restore.
        if (lightToEdit == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // Reset Initial Values
        lightToEdit.SetLightIntensity(initialIntensity);

        // Restores the intensity plus only the mode captured in SetLight; edits made to the other
        // mode during this session are not written back here.
        if (initialTemperatureSetting)
        {
            lightToEdit.SetLightTemperature(initialTemperature);
        }
        else
        {
            lightToEdit.SetLightColor(initialColor);
        }

        gameObject.SetActive(false);
    }
}
