/*
 * Drives a custom dropdown for choosing the search type. Picking an item records its index, tells
 * the product search, copies that item's localization term onto the dropdown label and moves the
 * checkmark. A click anywhere outside the dropdown closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;

public class UISearchTypeDropdown : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
    public List<Localize> itemLabels;
    public List<GameObject> itemCheckmarks;
    public Localize dropdownLabel;
    public UIProductSearch productSearch;
    public GameObject dropdownPanel;
    private int index;

    private bool isHover;

    private void OnEnable()
    {
        LocalizationManager.OnLanguageChange += SwitchDropdownLabel;
    }

    private void OnDisable()
    {
        LocalizationManager.OnLanguageChange -= SwitchDropdownLabel;
    }

    private void SwitchDropdownLabel()
    {
        // Relies on itemLabels and itemCheckmarks using the same index order as the search types
        // passed to SearchTypeChanged.
        dropdownLabel.Term = itemLabels[index].Term;
    }

    public void SetSearchType(int index)
    {
        this.index = index;

        productSearch.SearchTypeChanged(this.index);

        SwitchDropdownLabel();

        for (var i = 0; i < itemCheckmarks.Count; i++) itemCheckmarks[i].SetActive(false);
        itemCheckmarks[this.index].SetActive(true);

        dropdownPanel.SetActive(false);
    }

    public void ToggleDropdown()
    {
        dropdownPanel.SetActive(!dropdownPanel.activeInHierarchy);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHover = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHover = true;
    }

    private void Update()
    {
        // Pointer enter and exit keep isHover current, so a left click outside this object closes
        // the panel while clicks inside are left to the items.
        if (isHover == false && Input.GetMouseButtonDown(0))
            dropdownPanel.SetActive(false);
    }
}
