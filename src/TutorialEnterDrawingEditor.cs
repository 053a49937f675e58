/*
 * Runs on its tutorial steps and opens the drawing editor with a starting product placed in a
 * temporary drawing, unless the drawing editor is already the current state. The product is looked
 * up by the tutorial's starting product number only once and then cached in productToStart, so
 * later runs skip the search. CreateDrawing is async void, so TutorialStep returns before the
 * search and the asset download finish.
 */
using System.Threading;
using UnityEngine;
using DORRATEC;
using TaltaTia.Remote.Types;

public class TutorialEnterDrawingEditor : TutorialEventHook
{
    private ProductResult productToStart;

    private CancellationTokenSource cts;

    protected override void TutorialStep()
    {
        if (!StateManager.Instance.isCurrentState(DORRATECState.DrawingEditor)) {
            CreateDrawing();
        }
    }

    private async void CreateDrawing()
    {
        // First, grab the starting product so we can place it down in the Drawing Editor
        if (productToStart == null) {
            // A new token source is created for each search; its token is passed to the product
            // search request.
            cts = new CancellationTokenSource();

            var productResultArray = await UIManager.Instance.remoteDataService.SearchProductsAsync(DORRATEC.NetworkService.RequestQueries.ProductSearchByProductNumber(TutorialManager.Instance.startingProductNumber), cts.Token, null);
            // loop to find if any products have unity to start with
            for (int i = 0; i < productResultArray.Length; i++) {
                if (ProductUtils.hasUnityData(productResultArray[i])) {
                    productToStart = productResultArray[i];
                    break;
                }
            }
            // When no result carries Unity data, the first search result is used, and it is later
            // added with a null asset.
            if (productToStart == null) {
                productToStart = productResultArray[0];
            }
        }

        // The order is: enter the initialize state, create the temporary drawing, and then add the
        // product to that current drawing.
        StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeDrawingEditor);

        DrawingEditorManager.Instance.CreateTempDrawing();

        // Only products with Unity data have their Windows asset bundle downloaded, by bundle name
        // and version, together with the product id and series; the others are added with a null
        // asset.
        if (ProductUtils.hasUnityData(productToStart)) {
            string assetBundle = "";
            string assetBundleVersion = "";
                
            assetBundle = productToStart.file.unity.windows.assetBundle;
            assetBundleVersion = productToStart.file.unity.windows.assetBundleVersion;

            var productAsset = await UIManager.Instance.remoteDataService.DownloadProductAssetAsync(productToStart.id.ToString(), productToStart.series.ToString(), assetBundle, assetBundleVersion);
            DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToStart, productAsset);
        } else
        {
            DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToStart, null);
        }
    }
}
