using System;
using System.Collections.Generic;
using UnityEngine;
using TaltaTia.Remote.Types;
using TMPro;
using DORRATEC;
using I2.Loc;

/// <summary>
/// One masters card; the object is hidden while it fills and shown only once every field is set.
/// </summary>
public class UIMastersSelection : MonoBehaviour
{
    public UnityEngine.UI.Image mastersIcon;
    public UnityEngine.UI.Image mastersTypeIcon;
    public TMP_Text mastersTitle;
    public TMP_Text roomTitle;
    public UITooltipController roomTooltip;
    public TMP_Text lastUpdate;
    public TMP_Text location;
    public TMP_Text buildingInfo;
    public TMP_Text collaborators;
    public TMP_Text creator;
    [Space(10)]
    public string mastersId;
    public List<SpecId> specs;
    public ProjectResult mastersResult;

    [Space(10)]
    public UISpecSelectionManager uiSpecSelectionManager;

    public Transform editOptionsButton;

    #region Collaborator Sprites
    [Space(10)]
    public Sprite collabSprite;
    public Sprite noCollabSprite;
    #endregion

    #region Loc Strings
    private const string NoSpecsInMasters = "n/a";
    LocalizedString lastUpdateString = "Last Update: ";

    private const string NoBuildingClass = "n/a";

    private const string NoLocation = "n/a";
    private const string NoCollaborators = "No Collaborators";
    private const string CollaboratorsNotApplicable = "n/a";
    #endregion
    public void Init(UISpecSelectionManager specSelectionManager, ProjectResult mastersProject)
    {
        gameObject.SetActive(false);

        mastersId = mastersProject.id.ToString();
        // Throws if specs is null, so the null check below is never reached with a null list.
        specs = new List<SpecId>(mastersProject.specs);
        mastersResult = mastersProject;

        // The collaborator icon needs both a collaborator list and the isCollaborated flag.
        if (mastersProject.collaborators != null && mastersProject.isCollaborated)
        {
            mastersTypeIcon.sprite = collabSprite;
        }
        else
        {
            mastersTypeIcon.sprite = noCollabSprite;
        }
        mastersTitle.text = mastersProject.name;

        if (specs != null && specs.Count > 0)
        {
            roomTitle.text = specs[0].name;

            // The tooltip lists every room name on its own line; the title shows only the first.
            string roomList = specs[0].name;
            for (int i = 1; i < specs.Count; i++)
            {
                roomList += (",\n" + specs[i].name);
            }
            roomTooltip.tooltipText = roomList;
        }
        else
        {
            roomTitle.text = NoSpecsInMasters;
        }

        string modifiedDateString = "";
        // Parses the server date, converts it to local time and formats it, e.g. 2024/01/05
        // 14:30:00; an empty date leaves the text with no time.
        if (!string.IsNullOrEmpty(mastersProject.modifiedDate))
            modifiedDateString = Utils.ConvertGMTTimeToLocal(System.DateTime.Parse(mastersProject.modifiedDate)).ToString("yyyy/MM/dd HH:mm:ss");
        lastUpdate.text = lastUpdateString + modifiedDateString;

        location.text = FormatLocation(mastersProject.location);

        if (mastersProject.building != null && mastersProject.building.buildingClasses != null && mastersProject.building.buildingClasses.Length > 0)
        {
            buildingInfo.text = FormatBuilding(mastersProject.building.buildingClasses[0]);
        }
        else
        {
            buildingInfo.text = NoBuildingClass;
        }

        // A null collaborator list shows "n/a", while an empty list shows "No Collaborators".
        collaborators.text = FormatCollaborators(mastersProject.collaborators, mastersProject.collaborators != null);
        // Assumes createdBy and its user are present.
        creator.text = mastersProject.createdBy.user.name;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Called when this masters option is selected
    /// </summary>
    public void OnSelected()
    {
        Debug.Log("Masters Tab selected: " + this.mastersId);

        uiSpecSelectionManager.SelectProject(mastersId, mastersTitle.text, specs, isMaster: true, fromTab: false);
    }

    /// <summary>
    /// Called when the button for editing masters options is pressed.
    /// Should show options for renaming, duplicating & deleting the masters depending on if the user isGuest, isCollaborator or isOwner
    /// </summary>
    public void OnEditOptionsButton()
    {
        Debug.Log("Clicked OnEditOptionsButton");
        uiSpecSelectionManager.ShowEditMastersOptions(this.mastersId, this.editOptionsButton);
    }

    // Formatting
    /// <summary>
    /// Format the location as 'city, province, country'
    /// </summary>
    /// <param name="location">Location object to format</param>
    /// <returns>Formatted string of location</returns>
    /// <example>For LocationContainer { city: value: null, province: value: 'BC', country: value: 'Canada' } passed in, the result will be 'BC, Canada'</example>
    string FormatLocation(LocationContainer location)
    {
        // Empty parts leave commas that Trim strips only from the ends, so a missing province in
        // the middle gives "City, , Country".
        string result = $"{location.city.value}, {location.province.value}, {location.country.value}";
        result = result.Trim(new char[] {',', ' '});
        if (string.IsNullOrEmpty(result))
        {
            result = NoLocation;
        }
        return result;
    }

    /// <summary>
    /// Formats building classes as 'buildingClass-firstType'
    /// </summary>
    /// <param name="building">Building Class Item to format</param>
    /// <returns>Building Class formatted as 'buildingClass-firstType', or just 'buildingClass' if no building types</returns>
    /// <example>For { value: "B-X", buildingTypes: [{ value: "BR1", id: 1 }, { value: "BR2", id: 2 }] } passed in, the result will be 'B-X-BR1'</example>
    string FormatBuilding(BuildingClassItem building)
    {
        // Only the first building type is shown.
        if (building.buildingTypes != null && building.buildingTypes.Length > 0)
        {
            return $"{building.value}-{building.buildingTypes[0].value}";
        }
        else
        {
            return building.value;
        }
    }

    string FormatCollaborators(CollaboratorData[] collaborators, bool isCollaborator)
    {
        if (!isCollaborator)
        {
            return CollaboratorsNotApplicable;
        }

        string collabString = NoCollaborators;
        if (collaborators.Length > 0)
        {
            collabString = collaborators[0].email;
            for (int i = 1; i < collaborators.Length; i++)
            {
                collabString += $", {collaborators[i].email}";
            }
        }
        return collabString;
    }
}
