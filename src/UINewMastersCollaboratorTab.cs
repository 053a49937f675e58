/*
 * Shows one collaborator's email in a row and passes that row's permission choice to the validator
 * by the row's index. Init must run before permission changes are sent. Until it does, the
 * validator is null and changes are ignored.
 */
using UnityEngine;
using TMPro;

public class UINewMastersCollaboratorTab : MonoBehaviour
{
    public TMP_Text emailText;
    private int index;
    private UINewMastersValidator newMastersValidator;

    public void Init(string email, int index, UINewMastersValidator newMastersValidator)
    {
        emailText.text = email;
        this.index = index;
        this.newMastersValidator = newMastersValidator;
    }

    /// <summary>
    /// Returns the new index, so a caller can reassign and read it in one expression.
    /// </summary>
    public int UpdateIndex(int i)
    {
        return this.index = i;
    }

    public void OnChangePermissions(int permission)
    {
        if (newMastersValidator == null)
        {
            return;
        }
        Debug.Log($"Changing permission to {permission}");
        // The stored index tells the validator which collaborator to change.
        newMastersValidator.ChangeCollaboratorPermission(index, permission);
    }
}
