/*
 * Base for a tab whose title colour and underline bar show whether it is selected. Clicks go to
 * the manager, which calls SetTab on every tab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIUnderlineTabController : MonoBehaviour
{
    public UIUnderlineTabManager tabManager;
    public TextMeshProUGUI tabTitle;
    public Image bottomBar;
    public GameObject tabContentPanel;

    public void ClickTab()
    {
        tabManager.ActivateTab(this);
    }

    public void SetTab(bool isSelected)
    {
        if(isSelected)
        {
            tabTitle.color = tabManager.tabActiveTextColor;
            // Panels of unselected tabs are not hidden; the selected one is brought to the top of
            // the draw order instead.
            tabContentPanel.transform.SetAsLastSibling();
        }
        else
        {
            tabTitle.color = tabManager.tabInactiveTextColor;
        }

        bottomBar.enabled = isSelected;
    }
}
