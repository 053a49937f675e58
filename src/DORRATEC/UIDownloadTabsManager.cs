/*
 * Keeps one download tab highlighted at a time and brings its panel to the front. Init runs when
 * the white-label palette is populated and activates the tab whose id matches initialTab. Later
 * clicks from each tab controller call ActivatePanel. The spec name text is refreshed whenever the
 * RoomEdit3D state is entered. ShowPannel sends guests to the login pop-up instead of entering the
 * download state.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace DORRATEC
{
    public class UIDownloadTabsManager : MonoBehaviour
    {
        public UIDownloadTabController.TabInfo.TabId initialTab;
        public List<UIDownloadTabController> tabs;
        public GameObject galleryFilterButtons;

        [Space(10f)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;

        /// <summary>
        /// Resolved from the white-label palette on every read, so the colors applied in
        /// ActivatePanel follow the current palette.
        /// </summary>
        public Color tabActive
        {
            get { return WhiteLabelConfig.GetColor(TabActive); }
        }

        public Color tabInactive
        {
            get { return WhiteLabelConfig.GetColor(TabInactive); }
        }

        [Space(10f)]
        public TMP_Text specNameText;

        private void OnEnable()
        {
            WhiteLabelConfig.OnColorPalletePopulated += Init;
            StateManager.Instance.OnStateEnterCallback += SetSpec;
        }

        private void OnDisable()
        {

            WhiteLabelConfig.OnColorPalletePopulated -= Init;
            // Guarded here, unlike in OnEnable, so unsubscribing is skipped when no state manager
            // instance exists.
            if (StateManager.Instance != null)
            {
                StateManager.Instance.OnStateEnterCallback -= SetSpec;
            }

        }

        public void ShowPannel()
        {
            if (DorratecApplication.IsGuest) { UIGuestLogin.Instance.InitPopUp(); return; }
            StateManager.Instance.EnterStateTrigger(DORRATECState.DownloadPanel);
        }

        protected void SetSpec(DORRATECState state)
        {
            if (state == DORRATECState.RoomEdit3D)
            {
                specNameText.text = SpecBuilder.Instance.currentSpec.name;
            }
        }

        void Init()
        {
            foreach (var tab in tabs)
            {
                // Returns at the first match; if no tab carries initialTab, nothing is activated.
                if (tab.tabInfo.tabId == initialTab) { ActivatePanel(tab.tabInfo); return; }
            }
        }

        public void ActivatePanel (UIDownloadTabController.TabInfo tabinfo)
        {
            // Hidden first and shown again only when the Gallery tab is the active one.
            galleryFilterButtons.SetActive(false);
            foreach (var tab in tabs)
            {
                // Compared by reference, so only the exact TabInfo object the controller passed
                // counts as active.
                if (tab.tabInfo != tabinfo)
                {
                    tab.tabInfo.title.color = tabInactive;
                    tab.tabInfo.barImage.enabled = false;
                    tab.tabInfo.barImage.gameObject.SetActive(false);
                   
                }
                else
                {
                    tab.tabInfo.title.color = tabActive;
                    tab.tabInfo.barImage.enabled = true;
                    tab.tabInfo.barImage.gameObject.SetActive(true);

                    tab.tabInfo.barImage.color = tabActive;
                    // Moving the panel to the last sibling draws it on top of the other tab
                    // panels.
                    tab.tabInfo.tabPanel.transform.SetAsLastSibling();
                    if (tabinfo.tabId == UIDownloadTabController.TabInfo.TabId.Gallery)
                    {
                        print("I should show the gallery buttons");
                        galleryFilterButtons.SetActive(true);
                    }
                }
            }
        }
    }
}
