/*
 * Switches between settings tabs. Once the white-label palette is populated, the tab whose id
 * matches initialTab is activated. ActivatePanel then recolours every tab from colours read
 * through WhiteLabelConfig at each access.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    public class UISettingsTabManager : MonoBehaviour
    {
        [Space(10)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;
        public int initialTab;

        public Color tabActive { get { return WhiteLabelConfig.GetColor(TabActive); } }
        public Color tabInactive { get { return WhiteLabelConfig.GetColor(TabInactive); } }

        public List<UISettingsTabController> tabs;

        void OnEnable()
        {
            // Init waits for the palette event because tab colours come from the palette; the
            // subscription lasts only while enabled.
            WhiteLabelConfig.OnColorPalletePopulated += Init;
        }

        void OnDisable()
        {
            WhiteLabelConfig.OnColorPalletePopulated -= Init;
        }

        /// <summary>
        /// Activates the first tab whose id equals initialTab; when none matches, no tab changes.
        /// </summary>
        void Init()
        {
            foreach (UISettingsTabController tab in tabs)
            {
                if (tab.tabInfo.tabId == initialTab)
                {
                    ActivatePanel(tab.tabInfo);
                    return;
                }
            }
        }

        public void ActivatePanel(UISettingsTabController.TabInfo tabinfo)
        {
            foreach (UISettingsTabController tab in tabs)
            {
                // TabInfo is a class, so this compares references and only the exact instance
                // passed in counts as active.
                if (tab.tabInfo != tabinfo)
                {
                    tab.tabInfo.title.color = tabInactive;
                    tab.tabInfo.iconImage.color = tabInactive;
                    tab.tabInfo.barImage.gameObject.SetActive(false);
                }
                else
                {
                    tab.tabInfo.title.color = tabActive;
                    tab.tabInfo.iconImage.color = tabActive;
                    tab.tabInfo.barImage.color = tabActive;
                    tab.tabInfo.barImage.gameObject.SetActive(true);
                    // As the last sibling, the panel draws above the other panels under the same
                    // parent.
                    tab.tabInfo.tabPanel.transform.SetAsLastSibling();
                }
            }
        }
    }
} 
