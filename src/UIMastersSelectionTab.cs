/*
 * Tab form of a masters entry: closing passes its search id to the manager's masters close
 * handler, and edit options do nothing. Turning the toggle on selects the project with isMaster
 * and fromTab both true, and turning it off does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTia.Remote.Types;
using TMPro;
using DORRATEC;

public class UIMastersSelectionTab : UISpecSelectionTab
{
    public Toggle toggle;
    public override void OnCloseButton()
    {
        uiSpecSelectionManager.OnCloseMastersButton(tabSearchId);
    }

    public override void OnEditOptionsButton() { return; }

    public override void OnSelected(bool isOn)
    {
        if (!isOn)
        {
            return;
        }
        uiSpecSelectionManager.SelectProject(tabSearchId, tabName.text, specs, true, true);
    }
}
