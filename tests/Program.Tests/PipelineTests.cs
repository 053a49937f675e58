/*
 * Calls the asset pipeline's library directly. It logs in through DORRATECRemoteSession, sends
 * TaltaTia.Remote requests to the same in-process server the other tests use, and runs SqlRequest
 * against a catalogue database read back through Catalogue.Exec. Every authorised request gets its
 * token from LoggedInSession. Server-side tests add copies or specs under new ids and remove them
 * in finally, restoring any seeded field they changed, while SQL tests start from Catalogue.Clear
 * and insert only the rows they need. The last tests drive SmartAssets on new GameObjects after
 * EngineHost.Reset and write JSON files with Utility in the temp folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DORRATEC.NetworkService;
using Newtonsoft.Json;
using TaltaTia;
using TaltaTia.Remote;
using TaltaTia.Remote.Types;
using UnityEngine;
using Xunit;

/// <summary>
/// The asset pipeline's library: DORRATECRemoteSession and the TaltaTia.Remote requests against the
/// server stand-in (tests that change its catalogue or specs work on copies they remove), SqlRequest
/// on the catalogue database (emptied by each test, which seeds its own rows), SmartAssets, Utility.
/// </summary>
public class PipelineTests
{
    /// <summary>
    /// Every pipeline URI and SQL call here uses the prod environment.
    /// </summary>
    const ENVIRONMENT Env = ENVIRONMENT.prod;

    /// <summary>
    /// Only mountHeight varies; the other heights are fixed strings, so ADAHeight always reads 0.81
    /// in the offsets checks.
    /// </summary>
    static ProductResult.FileUnityMountingOffsets Offsets(string mountHeight) => new ProductResult.FileUnityMountingOffsets
    {
        mountHeight = mountHeight, handicapHeight = "0.81", childHeight = "0.6", mountCountertop = "0.86", ADAHeight = "0.81"
    };

    /// <summary>
    /// The app id that every request sends in its header.
    /// </summary>
    const string AppId = "standin-desktop-app";

    static string LoggedInSession()
    {
        // Touches TestHost.Server for the getter's side effect before logging in; the value itself
        // is discarded.
        _ = TestHost.Server;
        // Username and password are set on the static Session before GetToken asks the login URI
        // for a token.
        var session = DORRATECRemoteSession.Session;
        session.SetUsername(TestHost.User);
        session.SetPassword(TestHost.Password);
        return session.GetToken(AssetPipelineConfig.AUTH_LOGIN_URI(Env), true);
    }

    /// <summary>
    /// Sets a token on any Request and returns the same object, so building and authorising a
    /// request fit in one expression.
    /// </summary>
    static T Authorised<T>(T request) where T : Request
    {
        request.SetToken(LoggedInSession());
        return request;
    }

    static ProductRequest Products() => Authorised(new ProductRequest(RequestQueries.HEADER_APP_ID, AppId));

    /// <summary>
    /// Reads a download stream fully into memory and disposes the stream once it is copied.
    /// </summary>
    static byte[] Bytes(Stream download)
    {
        using var copy = new MemoryStream();
        using (download) download.CopyTo(copy);
        return copy.ToArray();
    }

    /// <summary>A copy of a seeded series or product under a new id, for a test to change.</summary>
    static JsonObject Copy(List<JsonObject> records, long from, long id)
    {
        // First throws if from is not seeded; the deep clone gets the new id and is appended to
        // the live list, so the server serves it until the caller removes it.
        var copy = records.First(r => (long)r["id"] == from).DeepClone().AsObject();
        copy["id"] = id;
        records.Add(copy);
        return copy;
    }

    /// <summary>A spec of the user's office with one drawing of the given seeded products.</summary>
    static (long Spec, string Drawing) AddSpec(params long[] productIds)
    {
        var s = TestHost.Server;
        // Spec and drawing ids both come from NextId; the drawing id is narrowed to int and kept
        // as a string.
        long id = s.NextId();
        string drawing = ((int)s.NextId()).ToString();
        // The products are deep clones, because a node already in a seeded product cannot join a
        // second array.
        var products = new JsonArray(productIds.Select(p => s.FindProduct(p).DeepClone()).ToArray());
        s.Specs[id] = new StandinServer.Spec
        {
            OfficeId = 101,
            Data = new JsonObject { ["id"] = id, ["name"] = "Pipeline spec", ["drawings"] = new JsonArray(new JsonObject { ["id"] = drawing, ["name"] = "Drawing 1", ["products"] = products }) },
        };
        return (id, drawing);
    }

    [Fact]
    public void RemoteSessionLogsInAndGetsAUserToken()
    {
        string token = LoggedInSession();

        // The token maps to a server session of user 1001, and the session now reports that it
        // holds a token.
        Assert.Equal(1001, TestHost.Server.Sessions[token].UserId);
        Assert.True(DORRATECRemoteSession.Session.HasAuthToken);
    }

    [Fact]
    public void DebugSeriesStatusReportsASeriesByNameOrAProductNumberWithItsSeries()
    {
        // The status codes in these rows are spelled out by the report: series status 1 active,
        // test_status 2 Pending, pimStatus 5 Published; product status 3 inactive, draft 1 true,
        // test_status 4 DORRATECReady.
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name, status, draft, test_status, pimStatus) VALUES (@p0, @p1, 1, 0, 2, 5)", 31001, "Aria Lavatory");
        Catalogue.Exec("INSERT INTO product (id, productNumber, seriesId, status, draft, test_status) VALUES (@p0, @p1, @p2, 3, 1, 4)", 41001, "AR-100", 31001);

        // The same call takes a series name or a product number; for a product it reports its
        // series and the name that series should have.
        string bySeries = SqlRequest.DebugSeriesStatus(Env, "Aria Lavatory");
        string byProduct = SqlRequest.DebugSeriesStatus(Env, "AR-100");

        // The series report gives the number of series found under the name, one here; the colour
        // tags must match exactly.
        Assert.Contains("'1'</color> Series with the name", bySeries);
        Assert.Contains("id: 31001 • status: active • draft: false • dorratec status: <color=#c27b00>Pending</color> • pim status: Published", bySeries);
        Assert.Contains("product 41001 is in series id: 31001 and should be named <color=green>Aria Lavatory</color>", byProduct);
        Assert.Contains("status: <color=#c27b00>inactive</color> • draft: <color=#c27b00>true</color> • dorratec status: <color=green>DORRATECReady</color>", byProduct);
        // A text matching neither a series nor a product yields Not Found on Server.
        Assert.Contains("Not Found on Server", SqlRequest.DebugSeriesStatus(Env, "Nothing"));
    }

    [Fact]
    public void UpdateSeriesStatusMarksTheSeriesReady()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name, test_status) VALUES (@p0, @p1, 2), (@p2, @p3, 2)", 31001, "Aria Lavatory", 31002, "Flow Faucet");

        // Only series 31001 changes, from 2 to 4; Exec returns the selected column of each row
        // joined by commas.
        SqlRequest.UpdateSeriesStatus(Env, "31001");

        Assert.Equal("4,2", Catalogue.Exec("SELECT test_status FROM series ORDER BY id"));
    }

    [Fact]
    public void UpdateProductStatusMarksTheProductReady()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO product (id, productNumber, test_status) VALUES (@p0, @p1, 2), (@p2, @p3, NULL)", 41001, "AR-100", 41002, "AR-101");

        // Product 41002 goes from NULL to 4 while 41001 stays 2, so the update sets the value
        // whatever it was before.
        SqlRequest.UpdateProductStatus(Env, "41002");

        Assert.Equal("2,4", Catalogue.Exec("SELECT test_status FROM product ORDER BY id"));
    }

    [Fact]
    public void UpdateSmartAssetBoolFlagsTheSeries()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name) VALUES (@p0, @p1), (@p2, @p3)", 31001, "Aria Lavatory", 31002, "Flow Faucet");

        // smartAssets becomes 1 for 31002 only; 31001 reads 0.
        SqlRequest.UpdateSmartAssetBool(Env, "31002");

        Assert.Equal("0,1", Catalogue.Exec("SELECT smartAssets FROM series ORDER BY id"));
    }

    [Fact]
    public void UpdateSeriesDorratecMediaLinksTheBundleToTheSeriesAndItsProductsPerPlatform()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name) VALUES (@p0, @p1)", 31001, "Aria Lavatory");
        Catalogue.Exec("INSERT INTO product (id, productNumber, seriesId) VALUES (@p0, @p1, @p2), (@p3, @p4, @p2)", 41001, "AR-100", 31001, 41002, "AR-101");

        // Windows then webgl, then windows again with v2: each platform keeps one media link, and
        // the repeat replaces v1 instead of adding a row.
        SqlRequest.UpdateSeriesDorratecMedia(Env, "31001", "bundle-ar-100", "v1", "windows");
        SqlRequest.UpdateSeriesDorratecMedia(Env, "31001", "bundle-ar-100-web", "v1", "webgl");
        SqlRequest.UpdateSeriesDorratecMedia(Env, "31001", "bundle-ar-100", "v2", "windows");

        // The template is formatted with a link table and its key column, so one query checks both
        // the series links and those of product 41002, which the series call also wrote.
        string linked = "SELECT CONCAT(m.type, ':', m.assetBundle, ':', m.assetBundleVersion) FROM {0} AS l JOIN dorratecMedia AS m ON m.id = l.dorratecMediaId WHERE l.{1} = @p0 ORDER BY m.type";
        Assert.Equal("webgl:bundle-ar-100-web:v1,windows:bundle-ar-100:v2", Catalogue.Exec(string.Format(linked, "seriesDorratecMedia", "seriesId"), 31001));
        Assert.Equal("webgl:bundle-ar-100-web:v1,windows:bundle-ar-100:v2", Catalogue.Exec(string.Format(linked, "productDorratecMedia", "productId"), 41002));
    }

    [Fact]
    public void UpdateProductDorratecMediaLinksOneBundlePerPlatformAndUpdatesIt()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO product (id, productNumber) VALUES (@p0, @p1)", 41001, "AR-100");

        // v1 then v2 for windows, then webgl: one link per platform, the windows one updated to
        // v2.
        SqlRequest.UpdateProductDorratecMedia(Env, "41001", "bundle-ar-100", "v1", "windows");
        SqlRequest.UpdateProductDorratecMedia(Env, "41001", "bundle-ar-100", "v2", "windows");
        SqlRequest.UpdateProductDorratecMedia(Env, "41001", "bundle-ar-100-web", "v1", "webgl");

        Assert.Equal("webgl:bundle-ar-100-web:v1,windows:bundle-ar-100:v2", Catalogue.Exec(
            "SELECT CONCAT(m.type, ':', m.assetBundle, ':', m.assetBundleVersion) FROM productDorratecMedia AS l JOIN dorratecMedia AS m ON m.id = l.dorratecMediaId WHERE l.productId = @p0 ORDER BY m.type", 41001));
    }

    [Fact]
    public async System.Threading.Tasks.Task UploadSeriesMountingOffsetsLinksTheSeriesTheServerFindsByName()
    {
        Catalogue.Clear();
        // Both series are named Flow Faucet, since @p1 is reused for the second row.
        Catalogue.Exec("INSERT INTO series (id, name) VALUES (@p0, @p1), (@p2, @p1)", 31002, "Flow Faucet", 39002);
        // The upload looks the series up by name on the server, so a logged-in session is needed
        // first.
        LoggedInSession();

        Assert.True(await SqlRequest.UploadSeriesMountingOffsets(Env, "Flow Faucet", Offsets("0.9")));

        // 39002 is the series' draft, which the search leaves out.
        Assert.Equal("31002:0.9:0.81", Catalogue.Exec(
            "SELECT CONCAT(l.seriesId, ':', o.mountHeight, ':', o.ADAHeight) FROM seriesDorratecMountingOffsets AS l JOIN dorratecMountingOffsets AS o ON o.id = l.dorratecMountingOffsetsId ORDER BY l.seriesId"));
    }

    [Fact]
    public void UploadSeriesMountingOffsetsByIdLinksEachSeriesToTheOffsetsAndRelinksOnChange()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name) VALUES (@p0, @p1), (@p2, @p3)", 31001, "Aria Lavatory", 31003, "Grid Drain");

        // The second call links 31003 to new offsets while 31001 keeps the first; two offsets rows
        // exist in all, so relinking adds a row and leaves the old one in use by 31001.
        Assert.True(SqlRequest.UploadSeriesMountingOffsetsById(Env, new List<string> { "31001", "31003" }, Offsets("0.86")));
        Assert.True(SqlRequest.UploadSeriesMountingOffsetsById(Env, new List<string> { "31003" }, Offsets("0.7")));

        Assert.Equal("31001:0.86,31003:0.7", Catalogue.Exec(
            "SELECT CONCAT(l.seriesId, ':', o.mountHeight) FROM seriesDorratecMountingOffsets AS l JOIN dorratecMountingOffsets AS o ON o.id = l.dorratecMountingOffsetsId ORDER BY l.seriesId"));
        Assert.Equal("2", Catalogue.Exec("SELECT COUNT(*) FROM dorratecMountingOffsets"));
    }

    [Fact]
    public async Task ASeriesDraftIsMadeItsUnityFilesPatchedThenDiscarded()
    {
        // GetSeries reads seeded 31003 and CreateSeriesDraftAsync posts a draft of it; the server
        // links the two both ways through draftId and draftParentId.
        var products = Products();
        var draft = await products.CreateSeriesDraftAsync(Env, products.GetSeries(AssetPipelineConfig.SERIES_URI(Env, "31003")));
        try
        {
            Assert.Equal(draft.id, (long)TestHost.Server.FindSeries(31003)["draftId"]);
            Assert.Equal(31003, (long)TestHost.Server.FindSeries(draft.id)["draftParentId"]);

            // UpdateFileUnityAsync patches the windows bundle from a SeriesPatchQuery built of the
            // whole draft.
            draft.file.unity.windows = new ProductResult.ProductResultFileUnityPlatform { assetBundle = "bundle-gd-300-v2", assetBundleVersion = "v2" };
            await products.UpdateFileUnityAsync(Env, draft.id, new SeriesPatchQuery(draft));
            Assert.Equal("bundle-gd-300-v2", (string)TestHost.Server.FindSeries(draft.id)["file"]["unity"]["windows"]["assetBundle"]);

            draft.file.unity.webgl = new ProductResult.ProductResultFileUnityPlatform { assetBundle = "bundle-gd-300-web", assetBundleVersion = "v1" };
            // WebGL goes through its own call.
            await products.UpdateSeriesFileUnityWebGL(Env, draft.id, new SeriesPatchQuery(draft));
            Assert.Equal("bundle-gd-300-web", (string)TestHost.Server.FindSeries(draft.id)["file"]["unity"]["webgl"]["assetBundle"]);

            // Discarding answers with success true, removes the draft and clears the parent's
            // draftId.
            Assert.Contains("\"success\":true", await products.DiscardSeriesDraftAsync(Env, draft));
            Assert.Null(TestHost.Server.FindSeries(draft.id));
            Assert.Null(TestHost.Server.FindSeries(31003)["draftId"]);
        }
        finally
        {
            // Removes the draft if the discard did not, and clears 31003's draftId so the seed is
            // as it was.
            TestHost.Server.Series.RemoveAll(s => (long)s["id"] == draft?.id);
            TestHost.Server.FindSeries(31003)["draftId"] = null;
        }
    }

    [Fact]
    public async Task ASeriesGetsItsBundleOnThePimThenIsMarkedReady()
    {
        // A copy of 31003 as 81003 with testStatus Pending, so the ready mark below is a visible
        // change.
        var stored = Copy(TestHost.Server.Series, 31003, 81003);
        stored["testStatus"] = "Pending";
        try
        {
            var products = Products();
            var series = products.GetSeries(AssetPipelineConfig.SERIES_URI(Env, "81003"));
            series.file.unity.windows.assetBundle = "bundle-gd-300-v2";
            // This call takes the PIM series URI with the id appended and sends the whole series.
            await products.UpdateSeriesFileUnityAsync(AssetPipelineConfig.SERIES_PIM_URI(Env) + "/81003", series.id, series);
            Assert.Equal("bundle-gd-300-v2", (string)stored["file"]["unity"]["windows"]["assetBundle"]);

            // SetSeriesTestStatus returns true and sets the stored record's testStatus to DORRATEC
            // Ready.
            Assert.True(products.SetSeriesTestStatus(series));
            Assert.Equal("DORRATEC Ready", (string)stored["testStatus"]);
        }
        finally
        {
            TestHost.Server.Series.Remove(stored);
        }
    }

    [Fact]
    public void AProductsMountingOffsetsArePatchedOnThePimAndReadBack()
    {
        // 81011 is a copy of 41011, FL-200-DC.
        var stored = Copy(TestHost.Server.Products, 41011, 81011);
        try
        {
            var products = Products();
            // The nested initializer fills the existing mountingOffsets object rather than making
            // a new one; only mountHeight and ADAHeight are set.
            products.UpdateFileUnityMountingOffsets(AssetPipelineConfig.PRODUCT_PIM_UNITY_URI(Env, "81011"), RequestQueries.CONTENT_TYPE_JSON, 81011,
                new ProductResult.ProductResultFileUnityMountingOffsets { mountingOffsets = { mountHeight = "36", ADAHeight = "32" } });

            Assert.Equal("36", (string)stored["file"]["unity"]["mountingOffsets"]["mountHeight"]);
            // Reading it back by URI and id shows the patched heights beside the copy's own
            // productNumber.
            var product = products.Get(AssetPipelineConfig.PRODUCT_URI(Env, "81011"), 81011);
            Assert.Equal(("FL-200-DC", "36", "32"), (product.productNumber, product.file.unity.mountingOffsets.mountHeight, product.file.unity.mountingOffsets.ADAHeight));
        }
        finally
        {
            TestHost.Server.Products.Remove(stored);
        }
    }

    [Fact]
    public void AMaterialsBundleIsUploadedDownloadedAndSetAsThePlatforms()
    {
        // A seeded WebGL materials bundle is downloaded and written to a temp file named with the
        // process id, ready to upload under a new file id.
        var files = Authorised(new FileRequest(RequestQueries.HEADER_APP_ID, AppId));
        string path = Path.Combine(Path.GetTempPath(), "materials-webgl-" + System.Environment.ProcessId + ".bundle");
        byte[] bundle = Bytes(files.Download(AssetPipelineConfig.FILE_URI(Env) + "/bundle-materials-webgl"));
        File.WriteAllBytes(path, bundle);
        // The server's WebGL entry, whose fileId the test changes and restores in finally.
        var entry = TestHost.Server.MaterialBundles.First(m => (string)m["platform"] == "webgl");
        try
        {
            // Upload returns the new id, and downloading that id returns the same bytes.
            string id = files.Upload(AssetPipelineConfig.FILE_URI(Env), path);
            Assert.Equal(bundle, Bytes(files.Download(AssetPipelineConfig.FILE_URI(Env) + "/" + id)));

            // SetMaterialAssetBundle returns the updated entries, one here pointing at the new id,
            // and the server entry now holds it.
            Assert.Equal(id, Assert.Single(Products().SetMaterialAssetBundle(Env, "webgl", id)).fileId);
            Assert.Equal(id, (string)entry["fileId"]);
        }
        finally
        {
            entry["fileId"] = "bundle-materials-webgl";
            File.Delete(path);
        }
    }

    [Fact]
    public void AnImageIsUploadedAndDownloadedAsStored()
    {
        var images = Authorised(new ImageRequest(RequestQueries.HEADER_APP_ID, AppId));
        const string ImageUri = "https://image-service.prod.service-api.example/image/";
        string path = Path.Combine(Path.GetTempPath(), "image-" + System.Environment.ProcessId + ".png");
        // The source image is fetched with resize:64,32 in its query; those bytes are uploaded and
        // must come back byte for byte.
        byte[] image = Bytes(images.Download(ImageUri + "img-ar-100?resize:64,32"));
        File.WriteAllBytes(path, image);
        try
        {
            string id = images.Upload(AssetPipelineConfig.FILE_URI(Env), path);
            Assert.Equal(image, Bytes(images.Download(ImageUri + id)));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void ASpecIsReadAndItsDorratecMetaUpdated()
    {
        // A spec with one drawing holding product 41002, removed in finally.
        var (id, drawing) = AddSpec(41002);
        try
        {
            var specs = Authorised(new SpecRequest(RequestQueries.HEADER_APP_ID, AppId));
            var spec = specs.Get(AssetPipelineConfig.SPEC_URI(Env, id.ToString()), id);
            Assert.Equal(("Pipeline spec", drawing, "AR-100-C"), (spec.name, spec.drawings[0].id, spec.drawings[0].products[0].productNumber));

            // UpdateMeta stores the meta under dorratecMeta in the spec's data, and the float
            // position comes back as JSON numbers read as double.
            specs.UpdateMeta(AssetPipelineConfig.SPEC_URI(Env, id.ToString()), id, new DORRATECMeta { type = "Curve", position = new[] { 1f, 0f, 2f }, numConnections = 2 });
            var meta = TestHost.Server.Specs[id].Data["dorratecMeta"];
            Assert.Equal(("Curve", 2, 2.0), ((string)meta["type"], (int)meta["numConnections"], (double)meta["position"][2]));
        }
        finally
        {
            TestHost.Server.Specs.Remove(id);
        }
    }

    [Fact]
    public void ADrawingsMissingProductIsSearchedByItsFiltersAndPatchedIn()
    {
        var (id, drawingId) = AddSpec(41002);
        try
        {
            var drawings = Authorised(new DrawingRequest(RequestQueries.HEADER_APP_ID, AppId));
            // The validate URI for this drawing reports the missing categories as text.
            string validate = AssetPipelineConfig.DRAWING_VALIDATE_URI(Env, id.ToString(), drawingId);
            Assert.Contains("Faucets missing", drawings.GetDrawingErrors(validate));

            // The undercounter lavatory lacks a deck-mounted faucet first.
            var faucets = Products().SearchProduct(AssetPipelineConfig.PRODUCT_SEARCH_URI(Env), drawings.GetConnectableProductFilters(validate));
            Assert.Equal(new[] { "FL-200-DB", "FL-200-DC" }, faucets.Select(p => p.productNumber).OrderBy(n => n));

            // The URI is built with {0} and {1} left in place, and GetDrawing fills them with the
            // spec and drawing ids.
            var drawing = drawings.GetDrawing(AssetPipelineConfig.DRAWING_URI(Env, "{0}", "{1}"), id.ToString(), drawingId);
            // Appends the first faucet the search listed, either of the two.
            drawing.products = drawing.products.Append(faucets[0]).ToArray();
            // Patch sends the drawing serialized with the shared serializer settings and answers
            // with "drawing updated".
            Assert.Contains("drawing updated", drawings.Patch(AssetPipelineConfig.DRAWING_URI(Env, id.ToString(), drawingId), RequestQueries.CONTENT_TYPE_JSON,
                JsonConvert.SerializeObject(drawing.drawingPatchResult(), RequestQueries.jsonSerializerSettings)));

            // With the faucet added the spec holds two products, and the errors move on from
            // Faucets to Drains.
            Assert.Equal(2, TestHost.Server.Specs[id].Data["drawings"][0]["products"].AsArray().Count);
            string errors = drawings.GetDrawingErrors(validate);
            Assert.DoesNotContain("Faucets", errors);
            Assert.Contains("Drains missing", errors);
        }
        finally
        {
            TestHost.Server.Specs.Remove(id);
        }
    }

    [Fact]
    public void TheAppConfigNamesTheEnvironmentsServices()
    {
        // No token is set on this request; its body names the app's domain, which the config
        // echoes with the app id.
        var config = new ConfigRequest(RequestQueries.HEADER_APP_ID, AppId).GetConfigAsync(
            "https://auth-service.prod.service-api.example/auth/app/config", RequestQueries.AuthConfigURLRequestBody("dorratec.prod.specportal.example"));

        Assert.Equal((AppId, "dorratec.prod.specportal.example"), (config.appId, config.domain));
        // The product endpoint is read from the first env entry.
        Assert.Equal("https://product-service.prod.service-api.example", config.env[0].ENDPOINT_PRODUCT2);
    }

    [Fact]
    public void CheckForSeriesRaisesTheFirstMatchingConfigurationsHooks()
    {
        EngineHost.Reset();
        // CheckForSeries raises hooks for the first configuration whose attributesName matches:
        // wall picks the mounting entry with only hasFBX, so finish:wall's material is never
        // raised, black raises both hooks, and chrome matches none.
        var smartAssets = new GameObject("Aria").AddComponent<SmartAssets>();
        smartAssets.configurations = new List<SeriesConfiguration>
        {
            new SeriesConfiguration { attributeKey = "mounting", attributesName = "wall", hasFBX = true },
            new SeriesConfiguration { attributeKey = "finish", attributesName = "wall", hasMaterial = true },
            new SeriesConfiguration { attributeKey = "finish", attributesName = "black", hasFBX = true, hasMaterial = true },
        };
        var raised = new List<string>();
        // The hooks are static, so finally resets them to null to keep them out of other tests.
        SmartAssets.ProcessFBX = c => raised.Add($"model {c.attributeKey}:{c.attributesName}");
        SmartAssets.ProcessMaterial = c => raised.Add($"material {c.attributeKey}:{c.attributesName}");
        try
        {
            // Each name is checked separately and appends to raised in call order.
            foreach (var name in new[] { "wall", "black", "chrome" }) smartAssets.CheckForSeries(name);

            Assert.Equal(new[] { "model mounting:wall", "model finish:black", "material finish:black" }, raised);
        }
        finally
        {
            SmartAssets.ProcessFBX = SmartAssets.ProcessMaterial = null;
        }
    }

    [Fact]
    public async Task UpdateAttributesListsTheSeriesAttributesForTheConfigurator()
    {
        // A ProductObject with no series makes UpdateAttributes return false.
        EngineHost.Reset();
        var model = new GameObject("Flow Faucet");
        var smartAssets = model.AddComponent<SmartAssets>();
        smartAssets.SetProductObject(model.AddComponent<DORRATEC.ProductObject>());
        Assert.False(await smartAssets.UpdateAttributes());

        // With series 31002 loaded, the attributes sort as mounting then finish, each an option
        // with its values in this order.
        smartAssets.productObject.series = Products().GetSeries(AssetPipelineConfig.SERIES_URI(Env, "31002"));
        Assert.True(await smartAssets.UpdateAttributes());
        Assert.Equal(new[] { "mounting option: deck wall", "finish option: chrome black" },
            smartAssets.GetSortedAttributes().Select(a => $"{a.key} {(a.isOption ? "option" : "attribute")}: {string.Join(" ", a.attribute)}"));

        // Clearing the series' attributes makes the call false and empties the sorted list, so the
        // list is rebuilt on every call.
        smartAssets.productObject.series.attributes = null;
        Assert.False(await smartAssets.UpdateAttributes());
        Assert.Empty(smartAssets.GetSortedAttributes());
    }

    [Fact]
    public void JsonFilesAreWrittenReadBackAndAppendedTo()
    {
        string path = Path.Combine(Path.GetTempPath(), "meta-" + System.Environment.ProcessId + ".json");
        // After joining, the float position reads "0.5 1 0", since the floats 1 and 0 print
        // without decimals.
        var meta = new DORRATECMeta { type = "Point", position = new[] { 0.5f, 1f, 0f }, numConnections = 1 };
        try
        {
            Utility.ToJsonFile(path, meta);
            var read = Utility.FromJsonFile<DORRATECMeta>(path);
            Assert.Equal(("Point", 1, "0.5 1 0"), (read.type, read.numConnections, string.Join(" ", read.position)));

            string once = File.ReadAllText(path);
            // With append true the same JSON is written again after the existing text with nothing
            // between, so the file holds two copies back to back.
            Utility.ToJsonFile(path, meta, append: true);
            Assert.Equal(once + once, File.ReadAllText(path));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
