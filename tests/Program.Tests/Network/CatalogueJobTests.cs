/*
 * Drives the RemoteDataService from a freshly started main scene (Net.Scene, logged in unless told
 * otherwise) against TestHost.Server's in-memory catalogue, specs, files, lists and print jobs.
 * Calls that hand back a task are awaited through TestHost.Await; downloads that hand back nothing
 * are settled with Net.Idle before their files are read. Tests that add or change server records
 * restore them in a finally block, so later tests still see the seeded data. The disk caches under
 * persistentDataPath outlive each test, so a test that depends on a first read clears or writes
 * the cache file itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using DORRATEC;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The product catalogue and its drafts, files, images, print, lists, asset bundles and the local caches through RemoteDataService.</summary>
public class CatalogueJobTests
{
    /// <summary>
    /// Sorts the product numbers so that the assertions don't depend on the order the search
    /// returns them in.
    /// </summary>
    static string[] Numbers(IEnumerable<ProductResult> products) => products.Select(p => p.productNumber).OrderBy(n => n).ToArray();

    [Fact]
    public void ProductsAndSeriesAreReadAndSearchedByNumberNameFiltersAndCategoryPages()
    {
        var rds = Net.Scene();
        // The "is var p" pattern always matches, so the default branch is never taken; it names
        // the awaited product so that its number and series are compared in one tuple.
        Assert.Equal(("FL-200-DC", 31002L), (TestHost.Await(rds.GetProductAsync("41011")) is var p ? (p.productNumber, p.series) : default));
        Assert.Equal("Flow Faucet", TestHost.Await(rds.GetSeriesAsync("31002")).name);

        // The partial number FL-200-D matches both variants; Numbers puts them in a fixed order.
        Assert.Equal(new[] { "FL-200-DB", "FL-200-DC" }, Numbers(TestHost.Await(rds.SearchProductsAsync(RequestQueries.ProductSearchByNumber("FL-200-D", true), CancellationToken.None))));
        Assert.Equal(31001, Assert.Single(TestHost.Await(rds.SearchSeriesAsync(RequestQueries.SeriesSearchByName("lav", true)))).id);
        var black = new CategoryFilterResult { value = "finish", values = new[] { new AttributeFilterResult { value = "black" } } };
        // Inside category 2202, a filter on the finish attribute with the single value black
        // leaves exactly one series.
        Assert.Equal(31002, Assert.Single(TestHost.Await(rds.SearchSeriesAsync(RequestQueries.SeriesSearchByCategoryIDs("2202", new List<CategoryFilterResult> { black })))).id);

        // A category with more series than one page holds.
        var added = Enumerable.Range(0, 130).Select(i => (JsonObject)new JsonObject { ["id"] = 80000L + i, ["name"] = "Paged " + i, ["category"] = 9901L, ["draft"] = false }).ToList();
        // Adds 130 series under category 9901. The server's page size isn't visible here; the
        // count is simply more than one page holds.
        TestHost.Server.Series.AddRange(added);
        try
        {
            var all = TestHost.Await(rds.SearchAllSeriesInCategory("9901"));
            // Both id lists are sorted before the sequence comparison, so the page order doesn't
            // matter. A missing or repeated series across pages still fails, because the counts
            // would differ.
            Assert.Equal(added.Select(s => (long)s["id"]).OrderBy(id => id), all.Select(s => s.id).OrderBy(id => id));
        }
        finally
        {
            // Removes the exact JsonObject instances that were added, matched by reference.
            // Running in finally means a failed assertion still leaves the seeded series list as
            // it was.
            TestHost.Server.Series.RemoveAll(added.Contains);
        }
    }

    [Fact]
    public void SearchesHideDraftsShowThemWithShowDraftsAndOnlyThemWithShowOnlyDrafts()
    {
        var rds = Net.Scene();
        // Runs the series search and the product search with the second flag false, and joins each
        // one's sorted ids as "series / products". That gives one comparable string per draft
        // setting.
        string Found()
        {
            var series = TestHost.Await(rds.SearchSeriesAsync(RequestQueries.SeriesSearchByName("flow", false)));
            var products = TestHost.Await(rds.SearchProductsAsync(RequestQueries.ProductSearchByNumber("FL-200-DC", false), CancellationToken.None));
            return string.Join(",", series.Select(x => x.id).OrderBy(id => id)) + " / " + string.Join(",", products.Select(x => x.id).OrderBy(id => id));
        }
        // The seeded draft of the Flow Faucet series (39002) and of its FL-200-DC (49011).
        Assert.Equal("31002 / 41011", Found());
        // SROptions.Current is a shared setting that the searches read; with ShowDrafts on, the
        // drafts appear beside their parents.
        SROptions.Current.ShowDrafts = true;
        Assert.Equal("31002,39002 / 41011,49011", Found());
        // ShowOnlyDrafts is set while ShowDrafts is still on, and only the drafts remain.
        SROptions.Current.ShowOnlyDrafts = true;
        Assert.Equal("39002 / 49011", Found());
    }

    [Fact]
    public void CategoriesFiltersAndMatchingProductsComeFromTheCatalogue()
    {
        var rds = Net.Scene();
        // Flattens the product types of every category into one list of names.
        var types = TestHost.Await(rds.GetCategoriesAsync()).SelectMany(c => c.productTypes).Select(t => t.name).ToList();
        Assert.Contains("Faucets", types);
        // Assert.Equal compares sequences in order, so the filters must come back as mounting,
        // finish, brand.
        Assert.Equal(new[] { "mounting", "finish", "brand" }, TestHost.Await(rds.GetCategoryFiltersAsync("2202")).Select(f => f.value));

        // With an empty attribute selection, all three products of series 31002 match.
        var options = TestHost.Await(rds.MatchProductAsync("31002", "false", RequestQueries.FormatMatchProductAttributes(new SeriesAttributeData[0]), CancellationToken.None));
        Assert.Equal(3, options.product.Length);
        var selection = options.MatchProductAttributes();
        foreach (var attribute in selection)
            attribute.values = attribute.values.Where(v => v.value == "deck" || v.value == "black").ToArray();
        var match = TestHost.Await(rds.MatchProductAsync("31002", "false", RequestQueries.FormatMatchProductAttributes(selection), CancellationToken.None));
        Assert.Equal("FL-200-DB", Assert.Single(match.product).productNumber);
    }

    [Fact]
    public void ASeriesDraftIsReadThenPublishedOverItsSeries()
    {
        var rds = Net.Scene();
        // Two deep clones of series 31006, so the edits below never touch the seeded record. One
        // becomes series 81001; the other becomes its draft 89001, linked back through
        // draftParentId.
        var series = TestHost.Server.FindSeries(31006).DeepClone().AsObject();
        var draft = TestHost.Server.FindSeries(31006).DeepClone().AsObject();
        (series["id"], series["name"]) = (81001L, "Grab Bar");
        (draft["id"], draft["name"], draft["draft"], draft["draftParentId"]) = (89001L, "Grab Bar 2", true, 81001L);
        TestHost.Server.Series.AddRange(new[] { series, draft });
        try
        {
            // draftParentId is nullable; "?? 0" turns it into a plain long so the tuple compares
            // with 81001L.
            Assert.Equal((81001L, "Grab Bar 2"), TestHost.Await(rds.GetSeriesDraftAsync("89001", CancellationToken.None)) is var d ? (d.draftParentId ?? 0, d.name) : default);
            // Publishing copies the draft's name onto its parent (81001) and removes the draft
            // record, as the next two assertions check.
            TestHost.Await(rds.PublishSeriesDraft("89001"));
            Assert.Equal("Grab Bar 2", (string)TestHost.Server.FindSeries(81001)["name"]);
            Assert.Null(TestHost.Server.FindSeries(89001));
        }
        finally
        {
            // Removes both clones by reference, whether or not publishing already dropped the
            // draft.
            TestHost.Server.Series.RemoveAll(s => s == series || s == draft);
        }
    }

    [Fact]
    public void AScreenshotIsUploadedAndAStoredFileIsDownloadedToItsFolder()
    {
        var rds = Net.Scene();
        // A blank 32×16 texture is uploaded under the name "room". The returned id is the key of
        // the stored file on the server.
        string id = TestHost.Await(rds.PostScreenshotAsync("room", new Texture2D(32, 16)));
        var stored = TestHost.Server.Files[id];
        // The 2×2 size is only a placeholder; LoadImage replaces it with the decoded image's size,
        // here 32×16.
        var image = new Texture2D(2, 2);
        Assert.True(image.LoadImage(stored.Bytes));
        Assert.Equal(("room.png", 32, 16), (stored.FileName, image.width, image.height));

        // These two downloads return no task. Net.Idle runs frames until nothing is pending, and
        // only then are the files read from their folders, Revit and Spec Sheets.
        rds.DownloadRevitFileAsync("rfa-fl-200", "Flow Faucet.rfa");
        rds.DownloadSpecSheetAsync("pdf-fl-200", "Flow Faucet.pdf");
        Net.Idle();
        Assert.Equal(TestHost.Server.Files["rfa-fl-200"].Bytes, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Revit", "Flow Faucet.rfa")));
        Assert.Equal(TestHost.Server.Files["pdf-fl-200"].Bytes, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Spec Sheets", "Flow Faucet.pdf")));

        // An image's download opens in the browser: the file's address, the token and the app id in its query.
        string url = TestHost.Run("call RemoteDataService.DownloadImage img-fl-200", "wait").Split("Application.OpenURL: ")[1].Split('\n')[0];
        // Parses the opened URL's query string, so the token and app id can be read by name.
        var query = System.Web.HttpUtility.ParseQueryString(new System.Uri(url).Query);
        // The URL is the file endpoint for img-fl-200, followed directly by the query.
        Assert.StartsWith(string.Format(ApiConfig.API_FILE, "img-fl-200") + "?", url);
        // The token in the query must equal the service's current access token.
        Assert.Equal((TestHost.Await(rds.GetAccessTokenAsync()), "standin-desktop-app"), (query["X-ATS-TOKEN"], query["X-ATS-APP-ID"]));
        // Fetching the URL with no headers returns the stored bytes, so the query alone carries
        // what the request needs.
        Assert.Equal(TestHost.Server.Files["img-fl-200"].Bytes, TestHost.Await(Browse(url)));
    }

    // A browser's GET: no headers.
    static async Task<byte[]> Browse(string url)
    {
        // A plain UnityWebRequest GET; awaiting SendWebRequest waits until the response is
        // complete.
        var request = UnityWebRequest.Get(url);
        await request.SendWebRequest();
        return request.downloadHandler.data;
    }

    [Fact]
    public void ImagesComeResizedOrAtTheirOwnSizeAndCategoryImagesFromTheEnvironmentsHost()
    {
        var rds = Net.Scene();
        // A product's own image comes back resized to an IMAGE_ICON_SIZE square.
        var icon = TestHost.Await(rds.GetProductImageOutsideOfSpecAsync(TestHost.Await(rds.GetProductAsync("41051"))));
        Assert.Equal((RequestQueries.IMAGE_ICON_SIZE, RequestQueries.IMAGE_ICON_SIZE), (icon.width, icon.height));
        // Assert.Same shows that the later lookup by product id returns the texture cached by the
        // download, not a new one.
        Assert.Same(icon, rds.GetProductImage("41051"));
        // As on a first read: another test may have left it in the disk cache at another size (its name carries none).
        File.Delete(Path.Combine(AssetPathCommon.GetImagesCachePath(), "img-office-logo_" + RequestQueries.IMAGE_ICON_SIZE + ".png"));
        // The true flag asks for the image at its native size. The expected size comes from
        // decoding the seeded bytes directly.
        var logo = TestHost.Await(rds.GetAnyImageAsync("img-office-logo", true));
        var seeded = TestHost.Server.Files["img-office-logo"];
        var expected = new Texture2D(2, 2);
        expected.LoadImage(seeded.Bytes);
        Assert.Equal((expected.width, expected.height), (logo.width, logo.height));
        // The same file's icon is its own image, not the native one just cached.
        var logoIcon = TestHost.Await(rds.GetAnyImageAsync("img-office-logo"));
        // Without the flag, the same file id yields the icon size. The native texture cached just
        // before doesn't take its place.
        Assert.Equal((RequestQueries.IMAGE_ICON_SIZE, RequestQueries.IMAGE_ICON_SIZE), (logoIcon.width, logoIcon.height));

        // Picks the category that holds type 2201; it also holds type 2202, which is changed on
        // the next line.
        var plumbing = TestHost.Await(rds.GetCategoriesAsync()).First(c => c.productTypes.Any(t => t.id == 2201));
        // Two types that share a png both get it.
        plumbing.productTypes.First(t => t.id == 2202).png = plumbing.productTypes.First(t => t.id == 2201).png;
        // Downloads every type's image in the category. Because both types now name the same png,
        // Assert.Same shows that they share one texture.
        TestHost.Await(rds.DownloadCategoryImagesAsync(plumbing));
        Assert.NotNull(rds.GetCategoryImage("2201"));
        Assert.Same(rds.GetCategoryImage("2201"), rds.GetCategoryImage("2202"));

        // A later session reads the category image from the disk cache, where the first one put it.
        string png = plumbing.productTypes.First(t => t.id == 2201).png;
        // Writes a 3×5 image where the cache keeps this png at icon size: the file name plus "_"
        // plus the size plus ".png".
        var marked = new Texture2D(3, 5);
        File.WriteAllBytes(Path.Combine(AssetPathCommon.GetImagesCachePath(), png + "_" + RequestQueries.IMAGE_ICON_SIZE + ".png"), marked.EncodeToPNG());
        // A new scene starts with an empty memory cache. A 3×5 result therefore proves the image
        // was read from disk, not from the server, which holds the original.
        rds = Net.Scene();
        TestHost.Await(rds.DownloadCategoryImagesAsync(plumbing));
        Assert.Equal((3, 5), (rds.GetCategoryImage("2201").width, rds.GetCategoryImage("2201").height));
    }

    [Fact]
    public void PrintJobsGoFromPendingToCompleteWithAFileNamingTheSpecAndItsProducts()
    {
        var rds = Net.Scene();
        // Cover images of the productBrochure type, each with its thumbnail texture already
        // loaded.
        var covers = TestHost.Await(rds.GetBrochureCoverImagesAsync("productBrochure"));
        Assert.Equal(new[] { "Classic", "Modern" }, covers.Select(c => c.title));
        Assert.NotNull(covers[0].thumbnailTexture);

        // A unique spec name lets the print file's text and the server's print jobs be tied to
        // this spec alone.
        var spec = TestHost.Await(rds.CreateNewSpecAsync(TestHost.Unique("Print")));
        var drawing = TestHost.Await(rds.CreateNewDrawingAsync(spec.id.ToString()));
        // The drawing gets product 41012 and is patched on the server. The spec is then re-read so
        // that it carries the drawing and its product.
        drawing.products = new[] { TestHost.Await(rds.GetProductAsync("41012")) };
        TestHost.Await(rds.PatchDrawingAsync(spec.id.ToString(), drawing.id, drawing.drawingPatchResult()));
        spec = TestHost.Await(rds.GetSpecAsync(spec.id.ToString()));

        Assert.True(TestHost.Await(rds.PrepareBrochureAsync(covers[0].id.ToString(), spec, "2", new List<string>(), CancellationToken.None)));
        string downloads = Path.Combine(Application.persistentDataPath, "Downloads");
        // Records the files already in Downloads, so the single new file can be picked out after
        // the download.
        var before = Directory.Exists(downloads) ? Directory.GetFiles(downloads) : new string[0];
        rds.DownloadPrintFileAsync(spec);
        Net.Idle();
        string text = File.ReadAllText(Directory.GetFiles(downloads).Except(before).Single());
        Assert.Contains(spec.name, text);
        Assert.Contains("FL-200-DB", text);

        Assert.True(TestHost.Await(rds.PreparePrintJobAsync(spec.id.ToString(), "submittal", CancellationToken.None, true)));
        Assert.True(TestHost.Await(rds.PrepareSpecBookletAsync("201", spec.id.ToString(), new ContactInfo(), CancellationToken.None)));
        // The three prepares (brochure, submittal and booklet) each leave one complete job whose
        // contents name the spec.
        Assert.Equal(3, TestHost.Server.PrintJobs.Values.Count(j => j.Contents.Contains(spec.name) && (string)j.Data["status"] == "complete"));
    }

    [Fact]
    public void EveryOtherPrintTypeCompletesWithAFileNamingTheSpecAndACancelledOneStops()
    {
        var rds = Net.Scene();
        var spec = TestHost.Await(rds.CreateNewSpecAsync(TestHost.Unique("Prints")));
        // Each type is prepared, then downloaded and settled with Net.Idle. The file is named
        // after the type and the spec, and its text starts by naming both.
        foreach (string type in new[] { "schedule", "long-spec", "short-spec", "manufacturer-specsheet", "revit", "csi" })
        {
            Assert.True(TestHost.Await(rds.PreparePrintJobAsync(spec.id.ToString(), type, CancellationToken.None)), type);
            rds.DownloadPrintFileAsync(spec);
            Net.Idle();
            Assert.StartsWith($"{type} for spec \"{spec.name}\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Downloads", $"{type} {spec.name}.txt")));
        }

        // An already-cancelled token makes the prepare return false, and the job it created stays
        // pending.
        Assert.False(TestHost.Await(rds.PreparePrintJobAsync(spec.id.ToString(), "schedule", new CancellationToken(true))));
        Assert.Equal("pending", (string)TestHost.Server.PrintJobs.Values.Last(j => (string)j.Data["type"] == "schedule" && (long)j.Data["referenceId"] == spec.id).Data["status"]);
    }

    [Fact]
    public void WithTheLocalSwitchesOnASpecAndAModelAreReadFromDiskWithoutTheServer()
    {
        var rds = Net.Scene();
        var spec = TestHost.Await(rds.CreateNewSpecAsync(TestHost.Unique("Cached")));
        // The spec's server data is written to the spec cache as its id plus ".json". The spec is
        // then deleted on the server, so only the disk still holds it.
        Directory.CreateDirectory(AssetPathCommon.GetSpecCachePath());
        File.WriteAllText(Path.Combine(AssetPathCommon.GetSpecCachePath(), spec.id + ".json"), TestHost.Server.Specs[spec.id].Data.ToJsonString());
        TestHost.Await(rds.DeleteSpecAsync(spec.id.ToString()));
        // A model bundle under a file id the server does not have.
        string bundles = Path.Combine(AssetPathCommon.GetLocalBundlesPath(), AssetPathCommon.CURRENT_PLATFORM_FOLDER);
        // Copies a real bundle's bytes to the local bundles folder, for the current platform,
        // under an id the server doesn't know.
        Directory.CreateDirectory(bundles);
        File.WriteAllBytes(Path.Combine(bundles, "local-bz-400-s"), TestHost.Server.Files["bundle-bz-400-s"].Bytes);

        // The inspector's switches of RemoteDataService.
        (rds.useSpecCache, rds.useLocalAssets) = (true, true);
        // Both reads succeed only because useSpecCache and useLocalAssets send them to disk.
        Assert.Equal(spec.name, TestHost.Await(rds.GetSpecAsync(spec.id.ToString())).name);
        Assert.Equal("41031", TestHost.Await(rds.DownloadProductAssetAsync("41031", "31004", "local-bz-400-s", "")).name);
    }

    [Fact]
    public void ADrawingGivenADraftProductHoldsItsParentWithTheDraftsModel()
    {
        // A draft of the Flow Faucet series with its products, FL-200-DC's draft given the model of FL-200-DB.
        var made = TestHost.Api(HttpMethod.Post, "/series/draft?cascade=true", TestHost.Server.FindSeries(31002).DeepClone())["pim"];
        // Among the products the cascade created, takes the draft whose parent is 41011.
        long draftId = (long)made["product"].AsArray().First(p => (long)p["draftParentId"] == 41011)["id"];
        var model = TestHost.Server.FindProduct(41012)["file"]["unity"]["windows"].DeepClone();
        // Gives the draft the windows model entry of product 41012 by PATCHing its unity data.
        TestHost.Api(HttpMethod.Patch, $"/product/{draftId}/unity", new JsonObject { ["unity"] = new JsonObject { ["windows"] = model } });
        try
        {
            // A spec with one drawing holding product 41002, opened and put into the drawing
            // editor.
            var spec = Room.Seed(new[] { new long[] { 41002 } });
            Room.Open(spec);
            TestHost.Press(Object.FindObjectsOfType<UISpecDrawingController>().Single(c => c.Drawing.DrawingID == spec.DrawingIds[0]), "EditDrawingButton");
            Assert.True(TestHost.WaitFor("DrawingEditor"), "no DrawingEditor state");
            TestHost.Run("wait");

            // As the catalogue adds it: its data and its model.
            var rds = UIManager.Instance.remoteDataService;
            var draft = TestHost.Await(rds.GetProductAsync(draftId.ToString()));
            var unity = draft.file.unity.windows;
            var prefab = TestHost.Await(rds.DownloadProductAssetAsync(draft.id.ToString(), draft.series.ToString(), unity.assetBundle, unity.assetBundleVersion));
            // Adds the draft with its data and prefab the way the catalogue does, then saves the
            // drawing under a new name.
            DrawingEditorManager.Instance.AddProductToCurrentDrawing(draft, prefab);
            TestHost.Run("wait", "set UIDrawingEditor.drawingNameField Vanity", "press SaveDrawingChanges", "wait");

            // The stored drawing records the parent's id, 41011, not the draft's id.
            Assert.Equal(new[] { 41002L, 41011L }, Room.StoredDrawing(spec.Id, spec.DrawingIds[0])["products"].AsArray().Select(p => (long)p["id"]));
            // The draft product and its prefab are both kept under the parent's id.
            Assert.Same(draft, SpecBuilder.Instance.draftProducts["41011"]);
            Assert.Same(prefab, rds.GetProductPrefab("41011"));
        }
        finally
        {
            // Deletes the draft series the test made, then sets the seeded draftId 39002 back on
            // series 31002, which the draft searches expect.
            TestHost.Api(HttpMethod.Delete, "/series/draft/" + (long)made["series"][0]["id"], null);
            TestHost.Server.FindSeries(31002)["draftId"] = 39002L;
        }
    }

    [Fact]
    public void ReferenceListsAreTheSeededOnes()
    {
        // The reference lists are read without logging in.
        var rds = Net.Scene(login: false);
        var lists = TestHost.Server.Lists;
        // Both helpers reduce a list to its value strings, so each pair is compared item by item,
        // in order.
        string[] Values(JsonNode list) => list.AsArray().Select(i => (string)i["value"]).ToArray();
        string[] Got(ListItem[] items) => items.Select(i => i.value).ToArray();

        Assert.Equal(Values(lists["countries"]), Got(TestHost.Await(rds.GetCountriesListAsync())));
        Assert.Equal(Values(lists["states"]["6251999"]), Got(TestHost.Await(rds.GetStatesListAsync("6251999"))));
        Assert.Equal(Values(lists["cities"]["6093943"]), Got(TestHost.Await(rds.GetCitiesListAsync("6093943"))));
        Assert.Equal(Values(lists["buildingClasses"]), Got(TestHost.Await(rds.GetBuildingClassListAsync())));
        Assert.Equal(Values(lists["buildingTypes"]["1"]), Got(TestHost.Await(rds.GetBuildingTypeListAsync("1"))));
        Assert.Equal(Values(lists["firmTypes"]), Got(TestHost.Await(rds.GetFirmTypeListAsync())));
    }

    [Fact]
    public void ProductModelsLoadFromTheirBundlesWithTheRemoteMaterials()
    {
        var rds = Net.Scene();
        // Materials are set up before any bundle loads, so the renderers can take materials from
        // AssetCache.materialMemoryCache.
        TestHost.Await(SpecBuilder.Instance.SetUpMaterialsAsync());
        var materials = rds.GetComponent<AssetCache>().materialMemoryCache;
        // An in-memory spec with one drawing of two products stands in for the spec whose assets
        // are downloaded.
        var spec = new SpecResult { drawings = new[] { new SpecResult.SpecDrawing { id = "1",
            products = new[] { TestHost.Await(rds.GetProductAsync("41012")), TestHost.Await(rds.GetProductAsync("41002")) } } } };

        TestHost.Await(rds.DownloadProductsAssetsAsync(spec));
        var faucet = rds.GetProductPrefab("41012");
        Assert.Equal("41012", faucet.name);
        // The faucet's renderer uses the very material instance in the cache, not a copy.
        Assert.Same(materials["Polished Chrome"], faucet.GetComponentInChildren<Renderer>().sharedMaterial);
        Assert.NotNull(rds.GetProductPrefab("41002").GetComponent<AssetMetadata>());

        var dryer = TestHost.Await(rds.GetProductAsync("41031")).file.unity.windows;
        var prefab = TestHost.Await(rds.DownloadProductAssetAsync("41031", "31004", dryer.assetBundle, dryer.assetBundleVersion));
        Assert.Equal("41031", prefab.name);
        // Unity's bundle cache holds the bundle under its file URL and the parsed version hash.
        Assert.True(Caching.IsVersionCached(string.Format(ApiConfig.API_FILE, dryer.assetBundle), Hash128.Parse(dryer.assetBundleVersion)));
    }
}
