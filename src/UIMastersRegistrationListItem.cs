/*
 * A country or state entry in a registration dropdown list; each select method passes the item's
 * stored ListItem to the matching handler on the registration manager's location info.
 */
using TMPro;
using UnityEngine;
using TaltaTia.Remote.Types;

public class UIMastersRegistrationListItem : MonoBehaviour
{
    public ListItem listItem;

    public TMP_Text listItemName;

    public UIRegistrationManager uiRegistrationManager;

    public void SetSelectedCountry()
    {
        uiRegistrationManager.locationInfo.OnCountryDropdownSelect(listItem);
    }

    public void SetSelectedState()
    {
        uiRegistrationManager.locationInfo.OnStateDropdownSelect(listItem);
    }
}
