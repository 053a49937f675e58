/*
 * Lets the user switch accessibility rules on the drawing. A loading screen shows while the
 * drawing editor applies the change, and the category search is refreshed afterwards. ShowToggle
 * enables the toggle only for specs tied to a project.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UIADAToggleController : MonoBehaviour {
    public Toggle             toggle;
    public UIProductSearch    productSearch;
    public GameObject         loadingScreen;
    public UITooltipController tooltip;

    public async void OnADAToggle(bool enable) {
        loadingScreen.SetActive(true);
        await DrawingEditorManager.Instance.ToggleDrawingADA(enable, false);
        loadingScreen.SetActive(false);
        productSearch.RefreshCategorySearch();
    }

    public void ShowToggle() {
        Debug.Log(
            $"<color=red>Set Accessibility toggle to project: {SpecBuilder.Instance.currentSpec.projectId} </color>");
        // A projectId of 0 means the spec has no project, so the toggle is disabled and the
        // tooltip says why.
        if (SpecBuilder.Instance.currentSpec.projectId != 0) {
            toggle.interactable = true;
            tooltip.tooltipText = "Identify Accessible solutions according to local Building Codes";
        }
        else {
            toggle.interactable = false;
            tooltip.tooltipText = "Spec must be associated to a project to enable Building Code Rules";
        }
    }
}
