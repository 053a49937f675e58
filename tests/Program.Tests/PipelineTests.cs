using System.Collections.Generic;
using TaltaTia.Remote;
using TaltaTia.Remote.Types;
using Xunit;

/// <summary>
/// The asset pipeline's library: DORRATECRemoteSession against the server stand-in, SqlRequest on
/// the catalogue database (emptied by each test, which seeds its own rows).
/// </summary>
public class PipelineTests
{
    const ENVIRONMENT Env = ENVIRONMENT.prod;

    static ProductResult.FileUnityMountingOffsets Offsets(string mountHeight) => new ProductResult.FileUnityMountingOffsets
    {
        mountHeight = mountHeight, handicapHeight = "0.81", childHeight = "0.6", mountCountertop = "0.86", ADAHeight = "0.81"
    };

    static string LoggedInSession()
    {
        var session = DORRATECRemoteSession.Session;
        session.SetUsername(TestHost.User);
        session.SetPassword(TestHost.Password);
        return session.GetToken(AssetPipelineConfig.AUTH_LOGIN_URI(Env), true);
    }

    [Fact]
    public void RemoteSessionLogsInAndGetsAUserToken()
    {
        string token = LoggedInSession();

        Assert.Equal(1001, TestHost.Server.Sessions[token].UserId);
        Assert.True(DORRATECRemoteSession.Session.HasAuthToken);
    }

    [Fact]
    public void DebugSeriesStatusReportsASeriesByNameOrAProductNumberWithItsSeries()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name, status, draft, test_status, pimStatus) VALUES (@p0, @p1, 1, 0, 2, 5)", 31001, "Aria Lavatory");
        Catalogue.Exec("INSERT INTO product (id, productNumber, seriesId, status, draft, test_status) VALUES (@p0, @p1, @p2, 3, 1, 4)", 41001, "AR-100", 31001);

        string bySeries = SqlRequest.DebugSeriesStatus(Env, "Aria Lavatory");
        string byProduct = SqlRequest.DebugSeriesStatus(Env, "AR-100");

        Assert.Contains("'1'</color> Series with the name", bySeries);
        Assert.Contains("id: 31001 • status: active • draft: false • dorratec status: <color=#c27b00>Pending</color> • pim status: Published", bySeries);
        Assert.Contains("product 41001 is in series id: 31001 and should be named <color=green>Aria Lavatory</color>", byProduct);
        Assert.Contains("status: <color=#c27b00>inactive</color> • draft: <color=#c27b00>true</color> • dorratec status: <color=green>DORRATECReady</color>", byProduct);
        Assert.Contains("Not Found on Server", SqlRequest.DebugSeriesStatus(Env, "Nothing"));
    }

    [Fact]
    public void UpdateSeriesStatusMarksTheSeriesReady()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name, test_status) VALUES (@p0, @p1, 2), (@p2, @p3, 2)", 31001, "Aria Lavatory", 31002, "Flow Faucet");

        SqlRequest.UpdateSeriesStatus(Env, "31001");

        Assert.Equal("4,2", Catalogue.Exec("SELECT test_status FROM series ORDER BY id"));
    }

    [Fact]
    public void UpdateProductStatusMarksTheProductReady()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO product (id, productNumber, test_status) VALUES (@p0, @p1, 2), (@p2, @p3, NULL)", 41001, "AR-100", 41002, "AR-101");

        SqlRequest.UpdateProductStatus(Env, "41002");

        Assert.Equal("2,4", Catalogue.Exec("SELECT test_status FROM product ORDER BY id"));
    }

    [Fact]
    public void UpdateSmartAssetBoolFlagsTheSeries()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name) VALUES (@p0, @p1), (@p2, @p3)", 31001, "Aria Lavatory", 31002, "Flow Faucet");

        SqlRequest.UpdateSmartAssetBool(Env, "31002");

        Assert.Equal("0,1", Catalogue.Exec("SELECT smartAssets FROM series ORDER BY id"));
    }

    [Fact]
    public void UpdateSeriesDorratecMediaLinksTheBundleToTheSeriesAndItsProductsPerPlatform()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO series (id, name) VALUES (@p0, @p1)", 31001, "Aria Lavatory");
        Catalogue.Exec("INSERT INTO product (id, productNumber, seriesId) VALUES (@p0, @p1, @p2), (@p3, @p4, @p2)", 41001, "AR-100", 31001, 41002, "AR-101");

        SqlRequest.UpdateSeriesDorratecMedia(Env, "31001", "bundle-ar-100", "v1", "windows");
        SqlRequest.UpdateSeriesDorratecMedia(Env, "31001", "bundle-ar-100-web", "v1", "webgl");
        SqlRequest.UpdateSeriesDorratecMedia(Env, "31001", "bundle-ar-100", "v2", "windows");

        string linked = "SELECT CONCAT(m.type, ':', m.assetBundle, ':', m.assetBundleVersion) FROM {0} AS l JOIN dorratecMedia AS m ON m.id = l.dorratecMediaId WHERE l.{1} = @p0 ORDER BY m.type";
        Assert.Equal("webgl:bundle-ar-100-web:v1,windows:bundle-ar-100:v2", Catalogue.Exec(string.Format(linked, "seriesDorratecMedia", "seriesId"), 31001));
        Assert.Equal("webgl:bundle-ar-100-web:v1,windows:bundle-ar-100:v2", Catalogue.Exec(string.Format(linked, "productDorratecMedia", "productId"), 41002));
    }

    [Fact]
    public void UpdateProductDorratecMediaLinksOneBundlePerPlatformAndUpdatesIt()
    {
        Catalogue.Clear();
        Catalogue.Exec("INSERT INTO product (id, productNumber) VALUES (@p0, @p1)", 41001, "AR-100");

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
        Catalogue.Exec("INSERT INTO series (id, name) VALUES (@p0, @p1), (@p2, @p1)", 31002, "Flow Faucet", 39002);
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

        Assert.True(SqlRequest.UploadSeriesMountingOffsetsById(Env, new List<string> { "31001", "31003" }, Offsets("0.86")));
        Assert.True(SqlRequest.UploadSeriesMountingOffsetsById(Env, new List<string> { "31003" }, Offsets("0.7")));

        Assert.Equal("31001:0.86,31003:0.7", Catalogue.Exec(
            "SELECT CONCAT(l.seriesId, ':', o.mountHeight) FROM seriesDorratecMountingOffsets AS l JOIN dorratecMountingOffsets AS o ON o.id = l.dorratecMountingOffsetsId ORDER BY l.seriesId"));
        Assert.Equal("2", Catalogue.Exec("SELECT COUNT(*) FROM dorratecMountingOffsets"));
    }
}
