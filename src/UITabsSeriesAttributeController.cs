/*
 * Forwards a tab click to the manager, passing this tab's panel, active bar, label, palette colour
 * and button so the manager can activate the matching panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DORRATEC;

public class UiTabsSeriesAttributeController : MonoBehaviour
{
    public UITabsSeriesAttributeControllerManager uiTabsSearchResultManager;
    public TabInfo tabInfo;
    
    [System.Serializable]
    public class TabInfo
    {
        public Transform tabPannel;
        public GameObject activeBar;
        public TextMeshProUGUI tabName;
        /// <summary>
        /// Looked up in the palette on every read, so it follows the current palette and is never
        /// cached.
        /// </summary>
        public Color activeColor => WhiteLabelConfig.GetColor(ActiveColor);
        public PaletteColor ActiveColor;
        public Button btn;
    }

    public void TabClicked()
    {
        uiTabsSearchResultManager.ActivatePannel(tabInfo);
    }
}
