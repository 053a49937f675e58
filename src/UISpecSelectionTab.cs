/*
 * Abstract base for spec selection tabs, holding a name, search id, master flag and spec list,
 * with the selection, edit and close handlers left to subclasses.
 */
using System.Collections.Generic;

using TMPro;
using UnityEngine;

using TaltaTia.Remote.Types;

 public abstract class UISpecSelectionTab : MonoBehaviour {
    public TMP_Text tabName;
    public string   tabSearchId;

    public bool           isMaster;
    public List<SpecId>   specs;
    public abstract void  OnSelected(bool   isOn);
    public abstract void  OnEditOptionsButton();
    public abstract void  OnCloseButton();

    public UISpecSelectionManager uiSpecSelectionManager;
}
