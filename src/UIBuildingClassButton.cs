/*
 * Toggle-style button for one building class during new-project setup. SetData gives it a label,
 * an id and a validator, and each press shows or hides the overlay, passing the id to the
 * validator only on selection.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingClassButton : MonoBehaviour
{
    public TMP_Text text;
    public long id;
    private bool isEnabled;
    public GameObject overlay;

    public UINewProjectValidator newProjectValidator;

    public void SetData(string name, long classId, UINewProjectValidator newProjectValidator)
    {
        this.text.text = name;
        this.id = classId;
        this.newProjectValidator = newProjectValidator;
    }

    public void OnButtonPressed()
    {
        this.isEnabled = !this.isEnabled;
        Debug.Log($"{text.text}: {isEnabled}");
        overlay.SetActive(isEnabled);

        // Deselecting sends nothing, so the validator keeps the last class it was given.
        if (!isEnabled)
        {
            return;
        }

        newProjectValidator.SetNewProjectBuildingClass(this.id);
    }

    /// <summary>
    /// Takes the state from the caller, such as a Toggle's value, instead of flipping the stored
    /// isEnabled.
    /// </summary>
    public void OnButtonPressed(bool enabled)
    {
        Debug.Log($"{text.text}: {enabled}");
        overlay.SetActive(enabled);

        if (!enabled)
        {
            return;
        }

        newProjectValidator.SetNewProjectBuildingClass(this.id);
    }
}
