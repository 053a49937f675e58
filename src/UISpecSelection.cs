/*
 * A spec entry in a list. When selected, it passes its specId and shown name to
 * UISpecSelectionManager. When edit options are requested, it passes its id and the edit button's
 * transform.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TaltaTia.Remote.Types;
using TaltaTia;
using TaltaTia.Remote;

public class UISpecSelection : MonoBehaviour
{
    public TMP_Text specName;
    public TMP_Text modifiedDate;
    public TMP_Text specIdText;
    public string specId;
    public UISpecSelectionManager uiSpecSelectionManager;
    public Transform editOptionsButton;

    public void OnSelected()
    {
        uiSpecSelectionManager.SelectSpec(specId, specName.text);
    }

    public void OnEditOptionsButton()
    {
        uiSpecSelectionManager.ShowEditSpecOptions(specId, editOptionsButton);
    }
}
