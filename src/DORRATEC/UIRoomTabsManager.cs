/*
 * Handles a tabbed room panel. Each UIRoomTabController holds one tab's icon, title, bar and panel
 * and reports clicks to the manager. The manager colours the clicked tab as active and every other
 * tab as inactive, and moves the active panel to the front. The initial tab is chosen once the
 * palette colours have been filled in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    public class UIRoomTabController : MonoBehaviour
    {

        /// <summary>
        /// Serializable so the tab's references and id can be set in the inspector.
        /// </summary>
        [Serializable]
        public class TabInfo
        {

            public enum TabId
            {
                CreateRoom,
                RoomTemplate,
                RoomDecor,
            }

            public TabId tabId;
            public UnityEngine.UI.Image tabIcon;
            public UnityEngine.UI.Image barImage;
            public TMPro.TextMeshProUGUI title;
            public Transform tabPanel;

        }

        public TabInfo      tabInfo;
        public UIRoomTabsManager uiRoomTabsManager;

        public void TabClicked()
        {
            // The controller passes its own TabInfo, which ActivatePanel compares by reference
            // against each tab.
            uiRoomTabsManager.ActivatePanel(tabInfo);
        }
    }

    public class UIRoomTabsManager : MonoBehaviour
    {

        /// <summary>
        /// Id of the tab to activate when the palette is filled in.
        /// </summary>
        public UIRoomTabController
            .TabInfo.TabId  initialTab;

        public List<UIRoomTabController>            tabs;

        [Space(10)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;

        [Space(10)]
        public PaletteColor IconActive;
        public PaletteColor IconInactive;

        public Color tabActive { get { return WhiteLabelConfig.GetColor(TabActive); } }
        public Color tabInactive { get { return WhiteLabelConfig.GetColor(TabInactive); } }

        public Color iconActive { get { return WhiteLabelConfig.GetColor(IconActive); } }
        public Color iconInactive { get { return WhiteLabelConfig.GetColor(IconInactive); } }

        void OnEnable()
        {
            // Waiting for the palette event means the colour properties return filled-in palette
            // values when Init applies them.
            WhiteLabelConfig.OnColorPalletePopulated += Init;
        }

        void OnDisable()
        {
            WhiteLabelConfig.OnColorPalletePopulated -= Init;
        }

        void Init()
        {
            foreach (UIRoomTabController tab in tabs)
            {
                // Only the first tab with the initial id is activated; if no tab matches, nothing
                // is coloured.
                if (tab.tabInfo.tabId == initialTab)
                {
                    ActivatePanel(tab.tabInfo);
                    return;
                }
            }
        }

        public void ActivatePanel(UIRoomTabController.TabInfo tabinfo)
        {
            foreach (UIRoomTabController tab in tabs)
            {
                // TabInfo is a class, so this is a reference comparison and only the caller's own
                // tab counts as active.
                if (tab.tabInfo != tabinfo)
                {
                    tab.tabInfo.tabIcon.color    = tabInactive;
                    tab.tabInfo.title.color      = tabInactive;
                    // The bar on inactive tabs is hidden and also given the inactive colour.
                    tab.tabInfo.barImage.enabled = false;
                    tab.tabInfo.barImage.color   = tabInactive;
                }
                else
                {
                    tab.tabInfo.tabIcon.color       = tabActive;
                    tab.tabInfo.title.color          = tabActive;
                    tab.tabInfo.barImage.enabled     = true;
                    tab.tabInfo.barImage.color       = tabActive;

                    // The active panel becomes the last sibling, so it draws over the other
                    // panels.
                    tab.tabInfo.tabPanel.transform.SetAsLastSibling();
                }
            }
        }
    }
}
