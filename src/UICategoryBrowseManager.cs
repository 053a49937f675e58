/*
 * Builds the category browser: PopulateCategories turns an array of category results into wrapped
 * items, optionally sorts them by division, and creates one tab plus one container of product-type
 * buttons per category. It also records a name-to-id map of every product type. The lookup methods
 * read that map and the item list, so they only give answers after a populate call has run. Each
 * tab's controller calls back into ChangeTab when clicked, which hides every other tab. A later
 * populate destroys the previous tabs before building new ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DORRATEC;
using TaltaTia.Remote.Types;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class UICategoryBrowseManager : MonoBehaviour
{
    /// <summary>
    /// Holds one tab controller per category, in display order; index 0 is the tab opened after a
    /// populate.
    /// </summary>
    private List<UICategoryController> categoryControllers;

    /// <summary>
    /// Maps each product-type name to its id across all categories; it is null until the first
    /// populate with a non-null array.
    /// </summary>
    private Dictionary<string, long> categories;

    public RectTransform CategoryContainer;
    public RectTransform ProductTypeContainer;

    [Header("Prefabs")]
    [Space(10)]
    public GameObject Category;
    public GameObject ProductType;
    public GameObject ProductTypesContainer;

    /// <summary>
    /// Starts as an empty list so GetCategoryProductType can loop over it before any populate.
    /// </summary>
    private List<CategoryItem> categoryResults = new List<CategoryItem>();

    public async Task PopulateCategories(CategoryResult[] categoryResults)
    {

        // Old tabs are only torn down when the previous populate produced at least one item; each
        // ClearCategory destroys both the tab and its product-type container.
        if (this.categoryResults != null && this.categoryResults.Count > 0)
        {
            for(int i=0; i < categoryControllers.Count; i++){
                categoryControllers[i].ClearCategory();
            }
        }

        // The item list is replaced even when the incoming array is null, so lookups then see no
        // categories.
        this.categoryResults = new List<CategoryItem>();
        if (categoryResults != null)
        {
            foreach (CategoryResult result in categoryResults)
            {
                this.categoryResults.Add(new CategoryItem(result));
            }
        }

        if (categoryResults != null)
        {
            categories = new Dictionary<string, long>();
            categoryControllers = new List<UICategoryController>();

            // Sorting is decided by the first item only; an empty array skips sorting.
            if(this.categoryResults.Count > 0 && this.categoryResults[0].isCategoryDivisionParsed){
                // OrderBy is stable, so divisions 3, 1, 3 come out as 1, 3, 3 with the two
                // division-3 items in their original order.
                this.categoryResults = this.categoryResults.OrderBy(x => x.categoryDivision).ToList();
            }

            //Set Categories
            for (int i = 0; i < this.categoryResults.Count; i++)
            {
                // Each category gets a tab under CategoryContainer and a separate product-type
                // container under ProductTypeContainer; the tab controller later shows or hides
                // that container.
                GameObject newCategoryObj = GameObject.Instantiate(Category, CategoryContainer);
                GameObject newProductTypesContainerObj = GameObject.Instantiate(ProductTypesContainer, ProductTypeContainer);
                List<UICategoryProductTypeController> productTypeControllers = new List<UICategoryProductTypeController>();
                foreach (CategoryResult.ProductType productType in this.categoryResults[i].category.productTypes)
                {
                    GameObject newProductTypeObj = GameObject.Instantiate(ProductType, newProductTypesContainerObj.transform);
                    UICategoryProductTypeController newController = newProductTypeObj.GetComponent<UICategoryProductTypeController>();
                    newController.SetProductType(productType);
                    productTypeControllers.Add(newController);
                    // Dictionary.Add throws if two product types share a name, which ends the loop
                    // at that point.
                    categories.Add(productType.name, productType.id);
                }

                UICategoryController categoryController = newCategoryObj.GetComponent<UICategoryController>();
                // The tab receives its own container and product-type controllers so it can toggle
                // them and load their images on first click.
                categoryController.Init(this.categoryResults[i].category, newProductTypesContainerObj.transform, productTypeControllers.ToArray());

                this.categoryControllers.Add(categoryController);
            }

            //Wait for LayoutRebuilder to finish, then click the first tab
            await new WaitForEndOfFrame();
            // Opening tab 0 also makes ChangeTab hide the containers of all the other tabs.
            if (categoryControllers.Count > 0)
                categoryControllers[0].OnTabClicked();
            // Moving this object to the last sibling draws it above its siblings in the same
            // parent.
            transform.SetAsLastSibling();

            return;
        }
    }

    public long[] GetCategoryID(string searchQuery)
    {
        if(categories == null)
            return null;
        
        List<long> categoriesIDs = new List<long>();

        foreach(string key in categories.Keys){
            // Matching is case-insensitive, so "Doors" and "doors" both match a query of "DOORS";
            // the result is an empty array when nothing matches, or null before any populate.
            if(key.ToLower() == searchQuery.ToLower()){
                categoriesIDs.Add(categories[key]);
            }
        }
        return categoriesIDs.ToArray();
    }
    
    public string GetCategoryName(long categoryID)
    {
        if (categories == null)
            return null;

        // When no id matches, FirstOrDefault returns a default pair whose Key is null, so the
        // method returns null.
        return categories.Where(x=>x.Value == categoryID).FirstOrDefault().Key;
    }

    /// <summary>
    /// Only hides the other tabs; the clicked tab sets its own selected look.
    /// </summary>
    public void ChangeTab(UICategoryController currentTab){
        for(int i = 0;i < categoryControllers.Count;i++){
            if(currentTab != categoryControllers[i]){
                categoryControllers[i].SetInactive();
            }
        }
    }

    /// <summary>
    /// Returns a new result holding just the matching product type, with every other field left at
    /// its default; the first match in display order wins, and null means no category has that id.
    /// </summary>
    public CategoryResult GetCategoryProductType(long productTypeID)
    {
        for (int i = 0; i < categoryResults.Count; i++)
        {
            for (int j = 0; j < categoryResults[i].category.productTypes.Length; j++)
            {
                if (categoryResults[i].category.productTypes[j].id == productTypeID)
                {
                    CategoryResult categoryResult = new CategoryResult();
                    categoryResult.productTypes = new CategoryResult.ProductType[1] { categoryResults[i].category.productTypes[j] };
                    return categoryResult;
                }
            }
        }
        return null;
    }
}
