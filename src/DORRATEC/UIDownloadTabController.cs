/*
 * Links one download tab button to its shared manager: the serialized TabInfo holds the tab's id,
 * bar image, title and panel, and a click passes that same TabInfo object to the manager to
 * activate.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORRATEC
{
    public class UIDownloadTabController : MonoBehaviour
    {
        [System.Serializable]
        public class TabInfo
        {
            public enum TabId { Gallery, Brochure, SpecificationBooklet, Submittal, Schedule, LongSpec, ShortSpec, ManufacturerSpecSheet, Revit, CSI }
            public TabId tabId;
            public Image barImage;
            public TextMeshProUGUI title;
            public Transform tabPanel;
        }

        public TabInfo tabInfo;
        public UIDownloadTabsManager uiDownloadTabsManager;

        public void TabClicked()
        {
            uiDownloadTabsManager.ActivatePanel(tabInfo);
        }
    }
}
