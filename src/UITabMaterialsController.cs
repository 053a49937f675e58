/*
 * Clicking a material tab passes its serialized settings (title, tile or paint type, title text,
 * bottom bar and panel) to the materials tab manager's ActivatePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORRATEC;

public class UITabMaterialsController : MonoBehaviour
{
    public TabMatInfo tabMatInfo;
    public Button tabButton;
    public void TabClicked()
    {
        UIManager.Instance.uiTabsMaterialManager.ActivatePanel(tabMatInfo);
    }

    [System.Serializable]
    public class TabMatInfo
    {
        public string panelTitle;
        public TabMatType tabMatType;
        public TextMeshProUGUI tabTitle;
        public GameObject bottomBar;
        public GameObject tabPanel;
    }

    public enum TabMatType
    {
        Tile,
        Paint
    }
}
