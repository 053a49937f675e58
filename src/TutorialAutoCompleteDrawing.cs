/*
 * Tutorial hook that fills in a drawing for the user. Outside the drawing editor it opens a
 * temporary drawing with the starting product and then adds the finishing product. Inside the
 * editor it adds the finishing product only while the drawing has fewer than two products. Both
 * products are looked up by product number once and cached in fields. Each is added with its
 * downloaded Windows asset bundle model when it has Unity data, and otherwise with no model.
 */
using UnityEngine;
using DORRATEC;

public class TutorialAutoCompleteDrawing : TutorialEventHook
{
    TaltaTia.Remote.Types.ProductResult productToComplete;
    TaltaTia.Remote.Types.ProductResult productToStart;

    System.Threading.CancellationTokenSource cts;

    protected override void TutorialStep()
    {
        if(StateManager.Instance.isCurrentState(DORRATECState.DrawingEditor))
        {
            // With two or more products the step does nothing, so repeating it does not keep
            // adding the finishing product.
            if(DrawingEditorManager.Instance.CurrentDrawing.drawing.products.Length < 2)
                AddProductToDrawing();
        }
        else
            CreateDrawing();
    }

    async void AddProductToDrawing()
    {
        if (productToComplete == null)
        {
            // A fresh source for each lookup. It only supplies a token and is not cancelled here.
            cts = new System.Threading.CancellationTokenSource();
            TaltaTia.Remote.Types.ProductResult[] results = await DORRATEC.UIManager.Instance.remoteDataService.SearchProductsAsync(DORRATEC.NetworkService.RequestQueries.ProductSearchByProductNumber(TutorialManager.Instance.finishingProductNumber),cts.Token);
            // Takes the first search result as the product.
            productToComplete = results[0];
        }

        if (DORRATEC.ProductUtils.hasUnityData(productToComplete))
        {
            string assetURL = "";
            string assetVersion = "";

            assetURL = productToComplete.file.unity.windows.assetBundle;
            assetVersion = productToComplete.file.unity.windows.assetBundleVersion;

            GameObject productModelFinal = await DORRATEC.UIManager.Instance.remoteDataService.DownloadProductAssetAsync(productToComplete.id.ToString(), productToComplete.series.ToString(), assetURL, assetVersion);
            DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToComplete, productModelFinal);
        }
        else
        {
            DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToComplete, null);
        }
    }

    async void CreateDrawing()
    {
        if (productToStart == null)
        {
            cts = new System.Threading.CancellationTokenSource();
            TaltaTia.Remote.Types.ProductResult[] results = await DORRATEC.UIManager.Instance.remoteDataService.SearchProductsAsync(DORRATEC.NetworkService.RequestQueries.ProductSearchByProductNumber(TutorialManager.Instance.startingProductNumber),cts.Token);
            productToStart = results[0];
        }

        // The state trigger and the temporary drawing come before validation, which checks that
        // new drawing against the starting product's category.
        StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeDrawingEditor);
        DrawingEditorManager.Instance.CreateTempDrawing();

        //Get the products that weren't included / failed in the drawing validation
        var validateResponse = await DORRATEC.UIManager.Instance.remoteDataService.ValidateDrawing(DrawingEditorManager.Instance.CurrentDrawing.drawing, productToStart.category.ToString(), DrawingEditorManager.Instance.useAda, true, true);
        // Any self-check failure, meaning selfFailed serializes to something other than an empty
        // array, stops before either product is added.
        if (validateResponse.selfFailed.ToString() != "[]")
        {
            Debug.LogError("Failed the self-check, aborting adding the product");
            return;
        }

        if (DORRATEC.ProductUtils.hasUnityData(productToStart))
        {
            string assetURL = "";
            string assetVersion = "";

            assetURL = productToStart.file.unity.windows.assetBundle;
            assetVersion = productToStart.file.unity.windows.assetBundleVersion;

            GameObject productModelFinal = await DORRATEC.UIManager.Instance.remoteDataService.DownloadProductAssetAsync(productToStart.id.ToString(), productToStart.series.ToString(), assetURL, assetVersion);
            DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToStart, productModelFinal);
        }
        else
        {
            DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToStart, null);
        }

        // Called without await, so CreateDrawing finishes while the finishing product is still
        // being fetched and added.
        AddProductToDrawing();
        
    }
}
