/*
 * A project tab that sends close and selection events to UISpecSelectionManager, using the
 * inherited tabSearchId, tabName and specs.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TaltaTia.Remote.Types;
using TaltaTia;
using TaltaTia.Remote;

public class UIProjectSelectionTab : UISpecSelectionTab
{
    public override void OnCloseButton()
    {
        uiSpecSelectionManager.OnCloseProjectButton(tabSearchId);
    }

    public override void OnEditOptionsButton()
    {
    }

    public override void OnSelected(bool isOn)
    {
        // A call with isOn false is ignored, so only turning the tab on selects the project.
        if (!isOn)
        {
            return;
        }

        uiSpecSelectionManager.SelectProject(tabSearchId, tabName.text, specs, false, true);
    }
}
