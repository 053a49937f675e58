/*
 * TabInfo groups a tab's id, its two images and its panel; a click passes this exact TabInfo
 * instance to UITabsManager, which matches it by reference.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC {
    public class UITabController : MonoBehaviour {
        [Serializable]
        public class TabInfo {
            public enum TabId {
                RoomTemplates,
                ProductCatalog,
                MySpec,
                OfflineProducts
            }

            public TabId tabId;
            public Image tabImage;
            public Image iconImage;
            public Transform tabPanel;
        }

        public TabInfo tabInfo;
        public UITabsManager uiTabsManager;

        public void TabClicked() {
            uiTabsManager.ActivatePanel(tabInfo);
        }
    }
}
