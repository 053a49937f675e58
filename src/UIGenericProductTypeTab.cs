/*
 * Tab for one GenericType in the offline product view. Selecting it reports the type to
 * UIOfflineProductManager, and the tab shows its state with that manager's tabActive and
 * tabInactive colours.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UIGenericProductTypeTab : MonoBehaviour
{
    public Image icon;
    public Image divider;
    public TMP_Text title;

    public GenericType type;
    
    public void OnTabSelected()
    {
        UIOfflineProductManager.Instance.OnSelectType(type);
    }

    public void UpdateTabColours(bool active)
    {
        if (active)
        {
            icon.color = UIOfflineProductManager.Instance.tabActive;
            divider.color = UIOfflineProductManager.Instance.tabActive;
            title.color = UIOfflineProductManager.Instance.tabActive;
            return;
        }

        icon.color = UIOfflineProductManager.Instance.tabInactive;
        // Inactive tabs hide the divider completely instead of tinting it.
        divider.color = Color.clear;
        title.color = UIOfflineProductManager.Instance.tabInactive;
    }
}
