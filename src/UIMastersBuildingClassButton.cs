/*
 * Toggle-style button for one building class when creating masters; SetData gives it a label, an
 * id and a validator. The parameterless press flips the stored state, shows or hides the overlay,
 * and sends the id to SetNewMastersBuildingClass, or 0 on deselect.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMastersBuildingClassButton : MonoBehaviour
{
    public TMP_Text text;
    public long id;
    private bool isEnabled;

    public GameObject overlay;

    public UINewMastersValidator newMastersValidation;

    public void SetData(string name, long classId, UINewMastersValidator newMastersValidation)
    {
        this.text.text = name;
        this.id = classId;
        this.newMastersValidation = newMastersValidation;
    }

    public void OnButtonPressed()
    {
        this.isEnabled = !this.isEnabled;
        overlay.SetActive(isEnabled);

        if (!isEnabled)
        {
            newMastersValidation.SetNewMastersBuildingClass(0);
            return;
        }
        newMastersValidation.SetNewMastersBuildingClass(this.id);
    }

    /// <summary>
    /// The bool overload sends the id only when true; false hides the overlay but leaves the
    /// validator's class unchanged.
    /// </summary>
    public void OnButtonPressed(bool enabled)
    {
        overlay.SetActive(enabled);

        if (!enabled)
        {
            return;
        }

        newMastersValidation.SetNewMastersBuildingClass(this.id);
    }
}
