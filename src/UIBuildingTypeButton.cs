/*
 * Toggle-style button for one building type during new-project setup. SetData supplies its label,
 * id and validator, and each press shows or hides the overlay, passing the id to
 * SetNewProjectBuildingType only on selection.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIBuildingTypeButton : MonoBehaviour
{
    public TMP_Text text;
    public long id;
    private bool isEnabled;

    public GameObject overlay;

    public UINewProjectValidator newProjectValidator;

    public void SetData(string name, long typeId, UINewProjectValidator newProjectValidator)
    {
        this.text.text = name;
        this.id = typeId;
        this.newProjectValidator = newProjectValidator;
    }

    public void OnButtonPressed()
    {
        this.isEnabled = !this.isEnabled;
        overlay.SetActive(isEnabled);
        if (!isEnabled)
        {
            return;
        }
            newProjectValidator.SetNewProjectBuildingType(this.id);
    }

    /// <summary>
    /// Takes the state from the caller instead of flipping isEnabled; false only hides the overlay.
    /// </summary>
    public void OnButtonPressed(bool enabled)
    {
        overlay.SetActive(enabled);
        if (!enabled)
        {
            return;
        }
        newProjectValidator.SetNewProjectBuildingType(id);
    }
}
