using System;
using DORRATEC.NetworkService;
using UnityEngine;
using Xunit;

/// <summary>
/// Analytics: each recorded event goes to the analytics host (the server records it) with the
/// account, the version and the location looked up when the application started.
/// </summary>
public class AnalyticsTests
{
    [Fact]
    public void LoginIsRecordedUnderTheAccount()
    {
        int from = TestHost.Server.AnalyticsEvents.Count;
        TestHost.StartMain();
        TestHost.LogIn();

        var login = Assert.Single(Misc.Events(from, "Login"));
        Assert.Equal(TestHost.User, (string)login["user_id"]);
        Assert.Equal("@northwind.example", (string)login["event_properties"]["EmailDomain"]);
        Assert.Equal(ApiConfig.ORIGIN, (string)login["event_properties"]["DORRATECDomain"]);
        Assert.Equal(ApiConfig.VERSION, (string)login["app_version"]);
    }

    [Fact]
    public void EventsBeforeLoginAreUntrackedAndCarryTheLocationLookedUpAtStart()
    {
        int from = TestHost.Server.AnalyticsEvents.Count, lookups = TestHost.Server.GeoLookups.Count;
        TestHost.StartMain();
        TestHost.Run("call UIQuickStartWindowController.ShowSignUp", "wait");

        var signUp = Assert.Single(Misc.Events(from, "Sign Up - Step 1"));
        Assert.Equal("Untracked User", (string)signUp["user_id"]);
        Assert.Null(signUp["event_properties"]["EmailDomain"]);
        Assert.Equal(TestHost.Server.GeoLookups[lookups], (string)signUp["ip"]);
        Assert.Equal((string)TestHost.Server.Geo["city"], (string)signUp["city"]);
    }

    [Fact]
    public void QuittingRecordsTheSessionLength()
    {
        int from = TestHost.Server.AnalyticsEvents.Count;
        TestHost.StartMain();
        TestHost.Run("quit");
        EngineHost.RunUntilIdle();

        var quit = Assert.Single(Misc.Events(from, "Quit"));
        var session = TimeSpan.Parse((string)quit["event_properties"]["Application Session Time"]);
        Assert.InRange(session, TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }
}
