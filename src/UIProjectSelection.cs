/*
 * A project entry in a list that sends its clicks to UISpecSelectionManager. Selecting it passes
 * the entry's id, its shown name and its spec list. The edit button passes the id and the button's
 * transform.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TaltaTia.Remote.Types;
using TaltaTia;
using TaltaTia.Remote;

public class UIProjectSelection : MonoBehaviour
{
    public TMP_Text projectName;
    public TMP_Text detailsText;
    public TMP_Text projectIdText;
    public Image collaboratorImage;
    public Sprite nonCollaboratorSprite;
    public Sprite collaboratorSprite;
    public Sprite viewOnlySprite;
    public string projectId;
    public List<SpecId> specs;
    public UISpecSelectionManager uiSpecSelectionManager;
    public Transform editOptionsButton;

    public void OnSelected()
    {
        // Both flags are false here, while the tab version passes true as the last argument.
        uiSpecSelectionManager.SelectProject(projectId, projectName.text, specs, false, false);
    }

    public void OnEditOptionsButton()
    {
        uiSpecSelectionManager.ShowEditProjectOptions(projectId, editOptionsButton);
    }
}
