/*
 * Holds one settings tab's id and visuals; a click passes its TabInfo to the shared
 * UISettingsTabManager, which recolours all tabs and brings this tab's panel to the front.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UISettingsTabController : MonoBehaviour
    {
        [System.Serializable]
        public class TabInfo
        {
            public int tabId;
            public Image barImage;
            public Image iconImage;
            public TextMeshProUGUI title;
            public Transform tabPanel;
        }
        public TabInfo tabInfo;
        public UISettingsTabManager uiSettingsTabManager;

        public void TabClicked()
        {
            uiSettingsTabManager.ActivatePanel(tabInfo);
        }
    }
} 
