/*
 * Toggle-style button for one building type when creating masters; SetData gives it a label, an id
 * and a validator. The parameterless press flips the stored state, shows or hides the overlay, and
 * sends the id to SetNewMastersBuildingType, or 0 on deselect.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIMastersBuildingTypeButton : MonoBehaviour
{
    public TMP_Text text;
    public long id;
    private bool isEnabled;

    public GameObject overlay;

    public UINewMastersValidator newMastersValidator;

    public void SetData(string name, long typeId, UINewMastersValidator newMastersValidator)
    {
        this.text.text = name;
        this.id = typeId;
        this.newMastersValidator = newMastersValidator;
    }

    public void OnButtonPressed()
    {
        this.isEnabled = !this.isEnabled;
        overlay.SetActive(isEnabled);
        if (!isEnabled)
        {
            newMastersValidator.SetNewMastersBuildingType(0);
            return;
        }
            newMastersValidator.SetNewMastersBuildingType(this.id);
    }

    /// <summary>
    /// The bool overload sends the id only when true; false hides the overlay but leaves the
    /// validator's type unchanged.
    /// </summary>
    public void OnButtonPressed(bool enabled)
    {
        overlay.SetActive(enabled);
        if (!enabled)
        {
            return;
        }
        newMastersValidator.SetNewMastersBuildingType(id);
    }
}
