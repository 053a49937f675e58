/*
 * Keeps a horizontal row of product editor widgets and "add" icons for the drawing that is open in
 * the editor. Init rebuilds one editor for each product of the current drawing, and AddProduct and
 * RemoveProduct keep the controllers list in step with the spawned objects. UpdateAddIcons
 * validates a drawing through the remote service and spawns one add icon per missing entry.
 * GetFirstAddCategory and GetCategoryFilters later look those icons up by category id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
public class UIProductEditorControllerManager : MonoBehaviour
{
    public GameObject productEditorAddPrefab;
    public GameObject productEditorPrefab;
    public HorizontalLayoutGroup productEditorsContainer;

    /// <summary>
    /// Editors spawned from productEditorPrefab. Init destroys only the editors listed here, so an
    /// editor spawned without being added to this list would stay on screen after a rebuild.
    /// </summary>
    List<UIProductEditorController> controllers = new List<UIProductEditorController>();
    /// <summary>
    /// Add icons, spawned into the same container as the editors and rebuilt wholesale by
    /// UpdateAddIcons.
    /// </summary>
    List<UIProductEditorAddController> addIcons = new List<UIProductEditorAddController>();


    public void Init()
    {
        ProductResult[] products = DrawingEditorManager.Instance.CurrentDrawing.drawing.products;

        Debug.Log(string.Format("Populating with {0} products",products.Length));

        if(controllers != null && controllers.Count > 0)
        {
            for(int i = 0; i < controllers.Count; i++)
            {
                Destroy(controllers[i].gameObject);            
            }
            controllers.Clear();
        }

        for (int i = 0; i < products.Length; i++)
        {
            UIProductEditorController controller = Instantiate(productEditorPrefab,productEditorsContainer.transform).GetComponent<UIProductEditorController>();
            controller.SetProduct(products[i],this);
            controllers.Add(controller);
        }
    }
    public void AddProduct(ProductResult product) 
    {
        UIProductEditorController controller = Instantiate(productEditorPrefab, productEditorsContainer.transform).GetComponent<UIProductEditorController>();
        controller.SetProduct(product, this);
        controllers.Add(controller);
    }
    public async void RemoveProduct(UIProductEditorController controller) 
    {
        controllers.Remove(controller);
        Destroy(controller.gameObject);
    }
    /// <summary>
    /// Hides the options panel of every other editor and leaves the clicked editor's panel as it
    /// is.
    /// </summary>
    public void ClickedAProductEditor(UIProductEditorController controller)
    {
        for(int i = 0; i < controllers.Count;i++)
        {
            if(controllers[i] != controller)
            {
                controllers[i].productOptions.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Old icons are removed only after the awaited validation returns, so they stay visible while
    /// the request runs. Returns the category id of the first missing entry, for example 7 when the
    /// missing categories are 7 then 3, or 0 when nothing is missing or the guest rule applies.
    /// </summary>
    public async Task<long> UpdateAddIcons(SpecResult.SpecDrawing drawing) 
    {
        DrawingSpecValidateResponse response = await UIManager.Instance.remoteDataService.ValidateDrawing(drawing,"",drawing.useAccessibilityStandard,false,false);
        RemoveAllAddIcons();

        // This check comes after RemoveAllAddIcons, so an incomplete response or a guest without
        // legacy login leaves the row with no icons.
        if (response == null || response.missing == null || response.failed == null || (DorratecApplication.IsGuest && !DorratecApplication.UseLegacyGuestLogin)) {
            return 0;
        }
        for (int i = 0; i < response.missing.Length;i++) {

            UIProductEditorAddController addController = Instantiate(productEditorAddPrefab, productEditorsContainer.transform).GetComponent<UIProductEditorAddController>();
            addController.Init(response.missing[i],this);
            addIcons.Add(addController);
        }
        if (response.missing.Length == 0) {
            return 0;
        }
        return response.missing[0].category.id;
    }

    /// <summary>
    /// Reflects the icons from the last UpdateAddIcons, and 0 means no icons exist.
    /// </summary>
    public long GetFirstAddCategory() {
        if(addIcons.Count > 0) {
            return addIcons[0].CategoryId;
        }
        return 0;
    }
    public DORRATEC.NetworkService.SearchFilters GetCategoryFilters(long categoryId) 
    {
        // Find returns the first icon with a matching id, and the method returns null when no icon
        // matches.
        UIProductEditorAddController target = addIcons.Find(x => x.CategoryId == categoryId);
        if(target != null) 
        {
           return target.MissingFilter.filters; 
        }
        return null;
    }
    public void RemoveAllAddIcons() {
        for (int i = 0; i < addIcons.Count;i++) {
            Destroy(addIcons[i].gameObject);
        }
        addIcons.Clear();
    }
}
