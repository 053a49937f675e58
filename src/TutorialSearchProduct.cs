/*
 * On its tutorial steps, switches the product catalog search to search by number and feeds the
 * tutorial's starting product number into the search bar.
 */
using UnityEngine;
using DORRATEC;

public class TutorialSearchProduct : TutorialEventHook
{
    protected override void TutorialStep()
    {
        UIManager.Instance.uiProductCatalogManager.ProductSearch.tmpSearchTypeDropdown.GetComponent<UISearchTypeDropdown>().SetSearchType(ProductSearchType.Number);
        UIManager.Instance.uiProductCatalogManager.ProductSearch.SearchBarInputChanged(TutorialManager.Instance.startingProductNumber);
    }
}
