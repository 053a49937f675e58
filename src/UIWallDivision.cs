/*
 * One row of the wall-division editor: a slider for a division height, as a fraction of ceiling
 * height, with metric or feet-and-inches inputs. Slider moves and typed values both go to
 * wallDivisionEditor.OnSliderChanged. SetInputFieldHeight writes a height back into the fields
 * without raising events. Each path refreshes which input panel is shown from
 * UISettingsManager.isMetric.
 */
using UnityEngine;
using DORRATEC;
using UnityEngine.UI;
using TMPro;

public class UIWallDivision : MonoBehaviour
{
    public UIWallDivisionEditor wallDivisionEditor;
    public Slider slider;
    public GameObject imperialInputPannel;
    public TMP_InputField metersInput;
    public TMP_InputField feetInput;
    public TMP_InputField inchesInput;

    [Space(10)]public Button removeSliderbutton;
    public TextMeshProUGUI trimLabel;
    public Image sliderHandle;
    public Image sliderFill;
    public bool isTopTrim = false;
    public Color disabledColor => WhiteLabelConfig.GetColor(DisabledColor);
    public PaletteColor DisabledColor;

    private void OnEnable()
    {
        UpdateInputSystemUsed();
    }

    public void SliderValuechanged()
    {
        wallDivisionEditor.OnSliderChanged(slider, isTopTrim);
        UpdateInputSystemUsed();        
    }

    /// <summary>
    /// Empty or non-numeric text counts as 0, and parsing uses the current culture's decimal
    /// separator.
    /// </summary>
    public void InputValueChanged()
    {
        // The fraction is height divided by ceiling height; for example, 1.2 m under a 2.4 m
        // ceiling gives 0.5.
        float sliderValue = 0.0f;
        if (UISettingsManager.isMetric)
        {
            float.TryParse(metersInput.text, out var meters);
            sliderValue = meters / MeshCreator.instance.ceilingHeight;

        }
        else
        {
            float.TryParse(feetInput.text, out var feet);
            float.TryParse(inchesInput.text, out var inch);

            var meters = Utils.FootAndInchToMetre(feet, inch);
            sliderValue = meters / MeshCreator.instance.ceilingHeight;
        }

        // A top trim slider is measured from the top. For example, 0.6 m under a 2.4 m ceiling
        // gives 0.25, which becomes 0.75.
        if (isTopTrim)
        {
            sliderValue = 1 - sliderValue;
        }

        // Moves the slider without raising its change event; the editor is told directly on the
        // next line.
        slider.SetValueWithoutNotify(sliderValue);
        wallDivisionEditor.OnSliderChanged(slider, isTopTrim);
        UpdateInputSystemUsed();
    }

    public void SetInputFieldHeight(float heightInMeters)
    {
        // Rounds to three decimals, so 1.23456 becomes 1.235. ToString uses the current culture,
        // matching how InputValueChanged parses the text.
        var rounded = Mathf.Round(heightInMeters * 1000.0f) / 1000.0f;

        metersInput.SetTextWithoutNotify(rounded.ToString());

        int inch = 0; int feet = 0;
        // The out arguments come in the order inch, then feet, and the imperial fields use the
        // unrounded height.
        Utils.MetreToFootAndInch(heightInMeters, out inch, out feet);
        inchesInput.SetTextWithoutNotify(inch.ToString());
        feetInput.SetTextWithoutNotify(feet.ToString());
        UpdateInputSystemUsed();
    }

    /// <summary>
    /// Turns the row into a fixed trim: hides the remove button, shows the label, makes the slider
    /// non-interactable and greys its handle and fill.
    /// </summary>
    public void SetTrimSlider()
    {
        removeSliderbutton.gameObject.SetActive(false);
        trimLabel.gameObject.SetActive(true);
        slider.interactable = false;

        sliderHandle.color = disabledColor;
        sliderFill.color = disabledColor;
    }

    public void RemoveDivision()
    {
        wallDivisionEditor.RemoveDivision(this);
        UpdateInputSystemUsed();
    }

    /// <summary>
    /// The activeSelf checks call SetActive only when the panel's state actually needs to change.
    /// </summary>
    public void UpdateInputSystemUsed()
    {
        if (UISettingsManager.isMetric)
        {
            if (imperialInputPannel.activeSelf)
            {
                imperialInputPannel.SetActive(false);
            }
        }
        else
        {
            if (!imperialInputPannel.activeSelf)
            {
                imperialInputPannel.SetActive(true);
            }
        }
    }
}
