/*
 * Shows one collaborator's email and forwards permission changes to the validator, tagged with the
 * row index set by Init or later reassigned by UpdateIndex.
 */
using TMPro;
using UnityEngine;


public class UINewProjectCollaboratorTab : MonoBehaviour
{
    public TMP_Text emailText;

    private int index;

    private UINewProjectValidator newProjectValidator;


    public void Init(string email, int index, UINewProjectValidator newProjectValidator)
    {
        emailText.text = email;
        this.index = index;
        this.newProjectValidator = newProjectValidator;
    }

    public int UpdateIndex(int i)
    {
        return index = i;
    }

    public void OnChangePermissions(int permission)
    {
        // Before Init runs there is no validator, so a permission change is ignored.
        if (this.newProjectValidator == null)
        {
            return;
        }

        Debug.Log(string.Format("Changing permission to {0}", permission));
        newProjectValidator.ChangeCollaboratorPermission(index, permission);
    }

}
