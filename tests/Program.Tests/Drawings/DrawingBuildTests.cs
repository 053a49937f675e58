using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// Drawing objects built from the spec's drawings and the products' bundles: the products and
/// their materials, how child products connect to their host, mounting heights and smart-asset
/// variants, the main product, the shared materials the start loads.
/// </summary>
public class DrawingBuildTests
{
    [Fact]
    public void APlacedDrawingIsBuiltFromItsProductsBundles()
    {
        var spec = Room.Seed(new[] { new long[] { 41002, 41011, 41021 } }, (0, new Vector3(0.5f, 0.02f, 1.3f)));
        Room.Open(spec);

        var drawing = Assert.Single(Room.Scene.drawingsInScene);
        Assert.Equal("Drawing_[Drawing 1]_" + spec.DrawingIds[0] + "_1", drawing.name);
        Assert.True(drawing.CompareTag("Drawing"));
        Assert.Equal(new[] { "Lavatories_[Aria Undercounter Lavatory]_41002", "Faucets_[Flow Deck Faucet Chrome]_41011", "Drains_[Grid Drain Chrome]_41021" },
            drawing.products.Select(p => p.name));
        Assert.Equal(drawing.products[0], drawing.mainProduct);
        Assert.Equal((new Vector3(0.5f, 0.02f, 1.3f), new Vector3(0, 180, 0)), (drawing.transform.position, drawing.transform.eulerAngles));
        // The faucet's model names "Polished Chrome": it wears the materials bundle's one.
        Assert.Equal(new Color(0.8f, 0.82f, 0.85f, 1), drawing.products[1].GetComponentInChildren<MeshRenderer>().material.color);
    }

    [Fact]
    public void WhatTheRoomCannotResolveIsLeftOut()
    {
        // A product without a model in the first drawing; the second drawing deleted since it was placed.
        var noModel = TestHost.Product(41011);
        noModel["file"]["unity"] = null;
        var spec = Room.Seed(new[] { new[] { TestHost.Product(41001), noModel }, new[] { TestHost.Product(41031) } },
            (0, new Vector3(-1, 0.02f, 1.3f)), (1, new Vector3(1, 1, 1.3f)));
        Room.Delete(spec, spec.DrawingIds[1]);
        Room.Open(spec);

        var drawing = Assert.Single(Room.Scene.drawingsInScene);
        Assert.Equal(new[] { "Lavatories_[Aria Wall-Hung Lavatory]_41001" }, drawing.products.Select(p => p.name));
        Assert.Equal(new[] { "1" }, Room.SavedScene(spec.Id).drawingsInstances.Select(i => i.drawingInstanceId));
    }

    [Fact]
    public void ChildProductsTakeTheHostsFreeConnectionPointOrARuleOfTheirCategories()
    {
        var spec = Room.Seed(new[] { new long[] { 41001, 41011, 41013, 41051 } }, (0, new Vector3(0, 0.02f, 1.3f)));
        // The scene's rule: a grab bar goes on a lavatory (categories match without regard to case).
        Room.Open(spec, () => Object.FindObjectOfType<ProductConnectionsRulesEngine>().connectionRulesDB.connectionRules =
            new List<ConnectionRule> { Rule("lavatories", "grab bars") });

        var drawing = Assert.Single(Room.Scene.drawingsInScene);
        var (lavatory, deckFaucet, wallFaucet, grabBar) = (drawing.products[0], drawing.products[1], drawing.products[2], drawing.products[3]);
        Assert.Equal(lavatory, drawing.mainProduct);
        // The first faucet takes the deck's point and sits on it; the point is taken.
        Assert.Equal(("FaucetDeck", true, lavatory), (deckFaucet.transform.parent.name, deckFaucet.connectionObjectUsed.connectionInUse, deckFaucet.connectedToParentObject));
        Assert.Equal(lavatory.transform.TransformPoint(new Vector3(0, 0.2f, -0.15f)), deckFaucet.transform.position);
        // The second finds no free point and no rule: it stays loose in the drawing.
        Assert.Equal((null, drawing.transform), (wallFaucet.connectedToParentObject, wallFaucet.transform.parent));
        // The grab bar connects by the rule, straight onto the lavatory at its lowest height.
        Assert.Equal((lavatory, true, lavatory.transform), (grabBar.connectedToParentObject, grabBar.connectedDirectlyToParent, grabBar.transform.parent));
        Assert.Equal((OffsetHeight.HeightName.Child, Utils.InchToMetre(24f)), (grabBar.currentOffsetHeight.heightName, grabBar.transform.localPosition.y));
        Assert.False(lavatory.assetMetadata.connections.Single(c => c.name == "DrainOutlet").connectionInUse);
    }

    [Fact]
    public void MountHeightsComeFromTheProductItsChosenVariantOrItsCategory()
    {
        // A hand dryer (finish: white) whose model holds both finishes, the white one with its own heights.
        var dryer = Room.WithBundle(TestHost.Product(41032), SmartDryerBundle);
        var grabBar = TestHost.Product(41051);
        grabBar["file"]["unity"]["mountingOffsets"] = new JsonObject();
        var spec = Room.Seed(new[] { new[] { dryer }, new[] { grabBar }, new[] { TestHost.Product(41001) } });
        // The scene's category of grab bars: 33 inches unless the product says otherwise.
        Room.Open(spec, () => Object.FindObjectOfType<SpecBuilder>().categoryDB.productCategories =
            new List<ProductCategory> { Category("Grab Bars", "33") });

        var dryerProduct = SpecBuilder.Instance.BuildDrawing(spec.DrawingIds[0]).mainProduct;
        Assert.Equal((false, true), (Shown(dryerProduct, "Stainless"), Shown(dryerProduct, "White")));
        Assert.Equal(new[] { (OffsetHeight.HeightName.ADAHeight, 40f), (OffsetHeight.HeightName.Standard, 48f) }, Heights(dryerProduct));
        Assert.Equal(48f, dryerProduct.GetCurrentOffsetHeightValue());

        var grabBarProduct = SpecBuilder.Instance.BuildDrawing(spec.DrawingIds[1]).products[0];
        Assert.Equal(new[] { (OffsetHeight.HeightName.Standard, 33f) }, Heights(grabBarProduct));
        Assert.Equal("33", grabBarProduct.currentOffsetHeight.heightLabel);

        // The catalogue's lavatory: its nine heights, those with a value, lowest first.
        var lavatory = SpecBuilder.Instance.BuildDrawing(spec.DrawingIds[2]).mainProduct;
        Assert.Equal(new[] { 24f, 32f, 32f, 34f, 34f, 34f, 34f }, lavatory.GetAvailableOffsetHeightValues());
        Assert.Equal(OffsetHeight.HeightName.Standard, lavatory.currentOffsetHeight.heightName);
    }

    [Fact]
    public void TheMainProductOfADrawingIsItsFirstThatNoOtherProductTakes()
    {
        var spec = Room.Seed(new[] { new long[] { 41011, 41002, 41031 }, new long[] { 41011, 41021 } });
        Room.Open(spec);

        // The faucet fits the lavatory's deck, so the lavatory is the main product, not the dryer.
        Assert.Equal(41002, SpecBuilder.Instance.GetMainProduct(spec.DrawingIds[0]).product.id);
        // A faucet and a drain have none: the drawing's card warns instead of picking it up.
        Assert.Null(SpecBuilder.Instance.GetMainProduct(spec.DrawingIds[1]));
        TestHost.Press(Object.FindObjectsOfType<UISpecDrawingController>().Single(c => c.Drawing.DrawingID == spec.DrawingIds[1]));
        TestHost.Run("wait");
        Assert.True(UIManager.Instance.warningPopUp.gameObject.activeSelf);
        Assert.False(DrawingPlacer.movingObject);
    }

    [Fact]
    public void TheStartLoadsTheSharedMaterialsFromTheMaterialsBundle()
    {
        TestHost.StartMain();

        var cache = Object.FindObjectOfType<AssetCache>().materialMemoryCache;
        Assert.Equal(new[] { "Brushed Stainless", "Matte Black", "Polished Chrome", "Vitreous China White" }, cache.Keys.OrderBy(k => k));
        Assert.Equal(new Color(0.05f, 0.05f, 0.05f, 1), cache["Matte Black"].color);
    }

    [Fact]
    public void TheAssetPipelinesSeriesLookupFindsTheModelsSeriesByIdOrName()
    {
        TestHost.StartMain();
        // The pipeline's account, as the developer sets it in the editor.
        AssetPipelineConfig.username = TestHost.User;
        AssetPipelineConfig.password = TestHost.Password;
        try
        {
            Assert.Equal(("Aria Lavatory", "31001"), Lookup("Aria Lavatory=31001"));
            Assert.Equal(("Grid Drain", "31003"), Lookup("Grid Drain"));
            Assert.Equal((null, null), Lookup("Marble Basin"));
        }
        finally
        {
            AssetPipelineConfig.username = AssetPipelineConfig.password = "";
        }
    }

    // The model in the editor, named as the pipeline names it, looks its series up on the test environment.
    static (string name, string id) Lookup(string modelName)
    {
        var model = new GameObject(modelName).AddComponent<ProductObject>();
        TestHost.Await(model.UpdateSeriesData(ENVIRONMENT.uat));
        return (model.series?.name, model.series?.id.ToString());
    }

    static bool Shown(ProductObject product, string model) =>
        product.GetComponentsInChildren<Transform>(true).Single(t => t.name == model).gameObject.activeSelf;

    static IEnumerable<(OffsetHeight.HeightName, float)> Heights(ProductObject product) =>
        product.availableOffsetHeights.Select(h => (h.heightName, h.heightValue));

    static ProductCategory Category(string name, string defaultOffset = "")
    {
        var category = ScriptableObject.CreateInstance<ProductCategory>();
        category.Category = name;
        category.defaultOffset = defaultOffset;
        return category;
    }

    static ConnectionRule Rule(string host, string child)
    {
        var rule = ScriptableObject.CreateInstance<ConnectionRule>();
        rule.hostProductCategory = Category(host);
        rule.childProductCategory = Category(child);
        return rule;
    }

    // A hand dryer's model with both finishes shown; the white one has heights of its own.
    const string SmartDryerBundle = @"{ ""format"": ""standin-assetbundle/1"", ""assets"": [ { ""name"": ""assets/vsbassetpipeline/stagingprefabs/41032.prefab"", ""prefab"": {
        ""name"": ""41032"", ""tag"": ""Product"",
        ""components"": [
          { ""type"": ""DORRATEC.ProductObject"", ""fields"": { ""IsPlaceableObject"": true, ""assetMetadata"": { ""$ref"": """" }, ""colliders"": [ { ""$ref"": """", ""component"": ""BoxCollider"" } ] } },
          { ""type"": ""AssetMetadata"", ""fields"": { ""smartAssets"": { ""$ref"": """", ""component"": ""SmartAssets"" },
              ""productCategory"": { ""$new"": ""ProductCategory"", ""name"": ""Hand Dryers"", ""fields"": { ""Category"": ""Hand Dryers"", ""canBeMainProduct"": true } } } },
          { ""type"": ""BoxCollider"", ""fields"": { ""center"": [0, 0.3, 0], ""size"": [0.3, 0.6, 0.18] } },
          { ""type"": ""SmartAssets"", ""fields"": { ""configurations"": [
              { ""attributeKey"": ""finish"", ""attributesName"": ""stainless"", ""hasFBX"": true, ""FBX"": [ { ""$ref"": ""Stainless"" } ], ""isOption"": true },
              { ""attributeKey"": ""finish"", ""attributesName"": ""white"", ""hasFBX"": true, ""FBX"": [ { ""$ref"": ""White"" } ], ""isOption"": true,
                ""hasMountingOffset"": true, ""selectedOffset"": { ""mountHeight"": ""48"", ""ADAHeight"": ""40"" } } ] } } ],
        ""children"": [
          { ""name"": ""Stainless"", ""components"": [ { ""type"": ""MeshFilter"", ""mesh"": { ""box"": { ""center"": [0, 0.3, 0], ""size"": [0.3, 0.6, 0.18] } } },
              { ""type"": ""MeshRenderer"", ""materials"": [""Brushed Stainless""] } ] },
          { ""name"": ""White"", ""components"": [ { ""type"": ""MeshFilter"", ""mesh"": { ""box"": { ""center"": [0, 0.3, 0], ""size"": [0.3, 0.6, 0.18] } } },
              { ""type"": ""MeshRenderer"", ""materials"": [""Vitreous China White""] } ] } ] } } ] }";
}
