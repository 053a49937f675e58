/*
 * Starts the asset tool through TestHost and checks its console output and values: module start-up
 * order, login, the header and the bundle audit. TestHost.Run returns the printed text of its
 * commands, so each "get" or "call" answer is compared as a string ending in a newline. Tests that
 * change the server's series data do so inside try/finally and undo the change, because the other
 * tests read the same series.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The asset tool (`start --asset-tool`) against the server stand-in, through the console.</summary>
public class AssetToolTests
{
    [Fact]
    public void ModulesRegisterInOrderThenInitialiseWithTheServersConfigAndMaterials()
    {
        string log = TestHost.StartAssetTool();

        // at holds the log index of the last step found, starting at -1; the eight steps must
        // appear in this order, with all registrations before all initialisations.
        int at = -1;
        foreach (var step in new[] { "Registered Network", "Registered LoginPanel", "Registered Header", "Registered AssetRetriever",
            "MODULE INITIALIZED: Network", "MODULE INITIALIZED: LoginPanel", "MODULE INITIALIZED: Header", "MODULE INITIALIZED: AssetRetriever" })
        {
            // Searching from at + 1 finds only occurrences after the previous step. IndexOf gives
            // -1 when there is none, which fails the next assert with the step as its message.
            int next = log.IndexOf(step, at + 1);
            Assert.True(next > at, step);
            at = next;
        }
        // The connected environment is prod.
        Assert.Equal("prod\n", TestHost.Run("call ATNetworkModule.GetConnectedEnvironment"));
        string materials = TestHost.Run("get AssetCache.materialMemoryCache");
        // Each of the four seeded material names must appear in the printed material cache.
        Assert.All(new[] { "Vitreous China White", "Polished Chrome", "Brushed Stainless", "Matte Black" }, name => Assert.Contains(name, materials));
    }

    [Fact]
    public void LoginWithTheSeededAccountSignsInAndHidesThePanel()
    {
        TestHost.StartAssetTool();
        TestHost.LogInAssetTool();

        // Once signed in, the login panel is inactive and the user id is the seeded account's,
        // 1001.
        Assert.Equal("False\n", TestHost.Run("get ATLogin.gameObject.activeSelf"));
        Assert.Equal("1001\n", TestHost.Run("call RemoteDataService.GetUserId"));
    }

    [Fact]
    public void HeaderShowsTheUserAndTheEnvironment()
    {
        TestHost.StartAssetTool();
        TestHost.LogInAssetTool();

        // The two gets print the user name and then the environment, each on its own line.
        Assert.Equal(TestHost.User + "\nprod\n", TestHost.Run("get ATHeader.usernameDisplay", "get ATHeader.environmentDisplay"));
    }

    [Fact]
    public void AuditComparesEachBundlesSmartAssetsWithTheSeriesAttributes()
    {
        TestHost.StartAssetTool();
        TestHost.LogInAssetTool();
        // The hand dryer's series gains a finish its bundle has no configuration for.
        var finishes = (JsonArray)TestHost.Server.Series.First(s => (long)s["id"] == 31004)["attributes"]["finish"]["values"];
        var black = finishes[0].DeepClone();
        black["value"] = "black";
        finishes.Add(black);
        try
        {
            // Series 31001 by id and category 1001 lead to two logged series. The WebGL toggle is
            // pressed and no WebGL lines appear, so here only the Windows bundles are audited.
            string log = TestHost.Run("set ATAssetRetriever.inpf_seriesIds 31001", "set ATAssetRetriever.inpf_categoryIds 1001",
                "press OnWebGLToggle", "press OnDownloadClicked", "wait");

            Assert.Contains("2/2 logged", log);
            Assert.Contains("<color=yellow>Aria Lavatory</color> is up to date with 2 configurations</color> (Windows)", log);
            Assert.Contains("<color=yellow>Breeze Hand Dryer</color> lacks the value <b><color=red>black</color></b> in <b><color=red>finish</color></b></color> (Windows)", log);
            Assert.DoesNotContain("(WebGL)", log);
            Assert.DoesNotContain("missing webgl data", log);
        }
        finally
        {
            // Removes the added value so the other tests see the original finishes.
            finishes.Remove(black);
        }
    }

    [Fact]
    public void LoginWithAWrongPasswordSaysSoAndKeepsThePanel()
    {
        TestHost.StartAssetTool();
        TestHost.LogInAssetTool("Wrong-Password-1");

        // A wrong password shows the error text and leaves the panel active.
        Assert.Equal("Your username and/or password is incorrect\nTrue\n", TestHost.Run("get ATLogin.IncorrectUsernameOrPassword", "get ATLogin.gameObject.activeSelf"));
    }

    [Fact]
    public void AuditFindsSeriesByNameAndReportsAnUnknownId()
    {
        TestHost.StartAssetTool();
        TestHost.LogInAssetTool();
        // Names are split at spaces as ids are, so the series has a one-word name.
        var breeze = TestHost.Server.FindSeries(31004).DeepClone().AsObject();
        (breeze["id"], breeze["name"]) = (81004L, "Breeze");
        // A copy of 31004 under id 81004 with the one-word name Breeze is added so it can be found
        // by name.
        TestHost.Server.Series.Add(breeze);
        try
        {
            // The unknown id 99999 is reported and skipped, so only the series found by name is
            // counted: 1/1.
            string log = TestHost.Run("set ATAssetRetriever.inpf_seriesIds 99999", "set ATAssetRetriever.inpf_seriesNames Breeze",
                "press OnDownloadClicked", "wait");

            Assert.Contains("Series <color=#CCAAFF>99999</color> could not be found!", log);
            Assert.Contains("1/1 logged", log);
            Assert.Contains("<color=#CCAAFF>81004</color>:<color=yellow>Breeze</color> is up to date with 2 configurations</color> (Windows)", log);
        }
        finally
        {
            TestHost.Server.Series.Remove(breeze);
        }
    }

    [Fact]
    public void AuditChecksTheWebGLBundleAndCountsASeriesWithoutOne()
    {
        TestHost.StartAssetTool();
        TestHost.LogInAssetTool();
        // Copying the Windows bundle entry into webgl gives 31001 WebGL data, while 31003 still
        // has none.
        var unity = TestHost.Server.FindSeries(31001)["file"]["unity"];
        unity["webgl"] = unity["windows"].DeepClone();
        try
        {
            // Without the toggle pressed, the WebGL bundles are audited as well.
            string log = TestHost.Run("set ATAssetRetriever.inpf_seriesIds 31001,31003", "press OnDownloadClicked", "wait");

            Assert.Contains("<color=yellow>Aria Lavatory</color> is up to date with 2 configurations</color> (WebGL)", log);
            Assert.Contains("Series <color=#CCAAFF>31003</color>:<color=yellow>Grid Drain</color> is missing webgl data", log);
            // One of the two series lacks data on one platform, which is reported as 1/2.
            Assert.Contains("1/2 are missing data on one platform", log);
        }
        finally
        {
            // Puts back the null webgl entry so the series again has no WebGL data.
            unity["webgl"] = null;
        }
    }
}
