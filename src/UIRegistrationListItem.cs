/*
 * A dropdown list entry that hands its ListItem to UILocationSelection when it is picked as a
 * country, state or city. The Project-prefixed methods make the same calls as the plain ones, so
 * both sets act the same.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TaltaTia.Remote.Types;

public class UIRegistrationListItem : MonoBehaviour
{
    /// <summary>
    /// The entry's data, passed unchanged to whichever location handler the called method names.
    /// </summary>
    public ListItem listItem;
    public TMP_Text listItemName;
    public UIRegistrationManager uiRegistrationManager;
    public UINewProjectValidator uiNewProjectValidator;
    public UILocationSelection locationSelection;

    public void SetSelectedCountry()
    {
        locationSelection.OnCountryDropdownSelect(listItem);
    }

    public void SetSelectedState()
    {
        locationSelection.OnStateDropdownSelect(listItem);
    }

    public void SetSelectedCity()
    {
        locationSelection.OnCityDropdownSelect(listItem);
    }

    public void SetSelectedProjectCountry()
    {
        locationSelection.OnCountryDropdownSelect(listItem);
    }

    public void SetSelectedProjectState()
    {
        locationSelection.OnStateDropdownSelect(listItem);
    }

    public void SetSelectedProjectCity()
    {
        locationSelection.OnCityDropdownSelect(listItem);
    }
}
