/*
 * Base manager that selects one tab by telling each tab in tabsList, compared by reference,
 * whether it is the selected one. A tab missing from the list is never marked selected. Colours
 * are read from the palette on each access.
 */
using System.Collections.Generic;
using UnityEngine;
using DORRATEC;

public abstract class UIUnderlineTabManager : MonoBehaviour
{
    public List<UIUnderlineTabController> tabsList;

    [Space(10)]
    public PaletteColor TabActiveTextColor;
    public PaletteColor TabInactiveTextColor;
    public Color tabActiveTextColor => WhiteLabelConfig.GetColor(TabActiveTextColor);
    public Color tabInactiveTextColor => WhiteLabelConfig.GetColor(TabInactiveTextColor);

    public virtual void ActivateTab(UIUnderlineTabController selectedTab)
    {
        for (int i = 0; i < tabsList.Count; i++)
        {
            tabsList[i].SetTab(selectedTab == tabsList[i]);
        }
    }
}
