/*
 * Represents one selectable attribute answer whose on state is the visibility of its selection
 * image. Init stores the ids and the owning option controller and, for options, swaps in the
 * option sprites and palette colour. Changing the state either hands a non-option to the
 * controller to activate or sets the image directly. SetToggle then reports the change, and
 * SetToggleWithoutNotify does not.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORRATEC;

public class UIAttributeToggle : MonoBehaviour {
    public Button            toggle;
    public TextMeshProUGUI   attributeLabel;
    public long              attributeId;
    public long              optionId;
    public string            attributeKey;
    public Image             bgImage;
    public Sprite            isOptionBG;
    public Image             selectionImage;
    public Sprite            isOptionSelection;
    /// <summary>
    /// The colour is looked up in the white label palette on each read.
    /// </summary>
    public Color             isOptionSelectionColor => WhiteLabelConfig.GetColor(IsOptionSelectionColor);
    public PaletteColor IsOptionSelectionColor;
    
    private bool                 isOption;
    private UIOptionController   myOptionController;

    public void Init(UIOptionController optionController, string attribute, long attributeId, long optionId , string attributeKey, bool isOption = false) {
        attributeLabel.text   = attribute;
        this.attributeId      = attributeId;
        this.optionId         = optionId;
        this.attributeKey     = attributeKey;
        this.isOption         = isOption;
        myOptionController    = optionController;
        if (isOption) {
            bgImage.sprite             = isOptionBG;
            selectionImage.sprite      = isOptionSelection;
            selectionImage.color       = isOptionSelectionColor;
        }
    }

    public void EnableToggle(bool isInteractable) {
        toggle.interactable = isInteractable;
    }

    public bool IsOption => isOption;
    
    public void Toggle() {
        SetToggle(!selectionImage.gameObject.activeSelf);
    }

    /// <summary>
    /// The state is read straight from the selection image, so any code that shows or hides that
    /// image changes it.
    /// </summary>
    public bool isOn => selectionImage.gameObject.activeSelf;

    public void SetToggle(bool isOn) {
        // Without a controller the call does nothing, not even the visual change.
        if(myOptionController == null) return;
        
        //See SetToggleWithoutNotify
        if (isOn && !isOption)
            myOptionController.SetActiveToggleUI(this);
        else
            SetToggleVisual(isOn);

        myOptionController.OnAnswerIsChanged(this, isOn);
    }

    public void SetToggleWithoutNotify(bool isOn) {
        if (isOn && !isOption)
            myOptionController.SetActiveToggleUI(this);
        else
            SetToggleVisual(isOn);
    }

    public void SetToggleVisual(bool show) {
        selectionImage.gameObject.SetActive(show);
    }
}
