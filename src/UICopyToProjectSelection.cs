/*
 * One entry in the copy-to-project list. Init fills the title, id and last-update labels from the
 * ProjectResult and keeps the spec selection manager. OnClick then asks that manager to copy the
 * masters into this project, using the project's id as a string.
 */
using TMPro;
using UnityEngine;
using I2.Loc;
using TaltaTia.Remote.Types;

public class UICopyToProjectSelection : MonoBehaviour
{
    public TextMeshProUGUI projectTitle;
    public TextMeshProUGUI projectId;
    public TextMeshProUGUI lastUpdate;

    #region Loc Strings
    LocalizedString lastUpdateString = "Last Update: ";
    #endregion

    public ProjectResult project;

    UISpecSelectionManager specSelectionManager;

    #region Lifecycle
    // Initialize the copy selection
    public void Init(ProjectResult projectResult, UISpecSelectionManager specSelect)
    {
        project = projectResult;

        projectTitle.text = projectResult.name;
        projectId.text = projectResult.id.ToString();

        lastUpdate.text = lastUpdateString + projectResult.modifiedDate;

        specSelectionManager = specSelect;
    }

    // If this UICopyToProjectSelection is clicked copy all the masters to the project
    public void OnClick()
    {
        specSelectionManager.CopyMastersToProject(project.id.ToString());
    }
    #endregion
}
