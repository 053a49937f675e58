/*
 * Colours a list of tabs from the white-label palette, with one tab active and the rest inactive.
 * Each UITabController passes its TabInfo to ActivatePanel, and Init selects the initialTab tab
 * once the palette is populated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC {
    public class UITabsManager : MonoBehaviour {
        private Color tabActive {
            get { return WhiteLabelConfig.GetColor(TabActive); }
        }
        private Color tabInactive {
            get { return WhiteLabelConfig.GetColor(TabInactive); }
        }
        private Color iconActive {
            get { return WhiteLabelConfig.GetColor(IconActive); }
        }
        private Color iconInactive {
            get { return WhiteLabelConfig.GetColor(IconInactive); }
        }
        public UITabController.TabInfo.TabId initialTab;
        public List<UITabController> tabs;


        [Space (10)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;


        [Space (10)]
        public PaletteColor IconActive;
        public PaletteColor IconInactive;

        /// <summary>
        /// Init runs only when the palette event fires while this component is enabled; a palette
        /// populated earlier does not select the initial tab.
        /// </summary>
        void OnEnable() {
            WhiteLabelConfig.OnColorPalletePopulated += Init;
        }

        private void OnDisable() {
            WhiteLabelConfig.OnColorPalletePopulated -= Init;

        }
        void Init() {
            foreach (var tab in tabs) {
                if (tab.tabInfo.tabId == initialTab) {
                    ActivatePanel(tab.tabInfo);
                    break;
                }
            }
        }

        public void ActivatePanel(UITabController.TabInfo tabinfo) {
            foreach (var tab in tabs) {
                // Matches by reference, so a different TabInfo with the same id counts as
                // inactive.
                if (ReferenceEquals(tab.tabInfo, tabinfo)) {
                    tab.tabInfo.tabImage.color = tabActive;
                    tab.tabInfo.iconImage.color = iconActive;

                    // Moves the active panel to the end of its parent's children so it draws over
                    // the others; inactive panels stay visible behind it.
                    tab.tabInfo.tabPanel.transform.SetAsLastSibling();
                }
                else {
                    tab.tabInfo.tabImage.color = tabInactive;
                    tab.tabInfo.iconImage.color = iconInactive;
                }
            }
        }
    }

}
