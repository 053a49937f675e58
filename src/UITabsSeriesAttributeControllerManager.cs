/*
 * Switches a tab strip to one tab. Each entry of three parallel arrays (bars, buttons, names) is
 * compared by reference against the matching field of the chosen tab, and the chosen panel is then
 * brought to the front.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UITabsSeriesAttributeControllerManager : MonoBehaviour
{
    public PaletteColor InactiveColor;
    Color inactiveColor => WhiteLabelConfig.GetColor(InactiveColor);
    
    public GameObject[] activeBars;
    public TextMeshProUGUI[] TabNames;
    public Button[] buttons;

    public void ActivatePannel(UiTabsSeriesAttributeController.TabInfo activeTab)
    {
        for(int i=0; i <activeBars.Length; i++)
        {
            if (activeBars[i] == activeTab.activeBar)
            {
                activeBars[i].SetActive(true);
            }                
            else
            {
                activeBars[i].SetActive(false);
            }
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            // The active tab's button is disabled so it cannot be clicked again; all other buttons
            // are re-enabled.
            if (buttons[i] == activeTab.btn)
            {
                buttons[i].enabled = false;
            }
            else
            {
                buttons[i].enabled = true;
            }
        }

        for (int i = 0; i < TabNames.Length; i++)
        {
            if (TabNames[i] == activeTab.tabName)
            {
                // The active colour comes from the tab itself, while inactive tabs share one
                // palette colour.
                TabNames[i].color = activeTab.activeColor;
            }
            else
            {
                TabNames[i].color = inactiveColor;
            }
        }

        // In Unity UI the last sibling is drawn on top, so this panel covers the others instead of
        // the others being hidden.
        activeTab.tabPannel.SetAsLastSibling();
    }
}
