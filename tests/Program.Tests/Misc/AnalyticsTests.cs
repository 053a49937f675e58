/*
 * Checks the analytics events the test server records while the main application runs. Each test
 * counts the recorded events before it starts and passes that count to Misc.Events with an event
 * type, so only this test's events are examined. Events sent before login or by a guest use the
 * user id "Untracked User". After login they carry the account, its mail domain, ApiConfig's
 * origin and the version.
 */
using System;
using System.Linq;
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
        // The origin and the version are checked against ApiConfig's own values, not fixed
        // strings.
        Assert.Equal(ApiConfig.ORIGIN, (string)login["event_properties"]["DORRATECDomain"]);
        Assert.Equal(ApiConfig.VERSION, (string)login["app_version"]);
    }

    [Fact]
    public void EventsBeforeLoginAreUntrackedAndCarryTheLocationLookedUpAtStart()
    {
        // lookups is the number of location lookups before this start, so GeoLookups[lookups] is
        // the lookup this start made.
        int from = TestHost.Server.AnalyticsEvents.Count, lookups = TestHost.Server.GeoLookups.Count;
        TestHost.StartMain();
        TestHost.Run("press ShowSignUp", "wait");

        var signUp = Assert.Single(Misc.Events(from, "Sign Up - Step 1"));
        Assert.Equal("Untracked User", (string)signUp["user_id"]);
        // No one is signed in, so there is no mail domain.
        Assert.Null(signUp["event_properties"]["EmailDomain"]);
        // The event's ip comes from the lookup made at start and its city from the server's geo
        // answer.
        Assert.Equal(TestHost.Server.GeoLookups[lookups], (string)signUp["ip"]);
        Assert.Equal((string)TestHost.Server.Geo["city"], (string)signUp["city"]);
    }

    [Fact]
    public void AGuestsEventsAreUntrackedAndItsTutorialRunsToItsLastStep()
    {
        string demo = TestHost.Unique("Demo Tour");
        // Seeds a uniquely named spec and room under the guest account, so the guest can pick it
        // on the explore screen.
        Seed.Room(Seed.Spec(demo, TestHost.Guest), TestHost.Guest);
        int from = TestHost.Server.AnalyticsEvents.Count;
        // The tutorial must be switched on before the application starts.
        Misc.TutorialOn();
        TestHost.StartMain();
        string output = TestHost.Run("press OnGuestLoginButton", "wait");
        Assert.True(TestHost.WaitFor("ExploreDorratecNavigation"));
        var explore = TestHost.Find<UIExploreDorratec>();
        TestHost.Press(explore.LayoutContentContainer.GetComponentsInChildren<UILayoutType>().Single(l => l.label.text == demo));
        TestHost.Press(explore, "OnContinueButtonClicked");
        // WaitFor's callback adds the text printed while waiting, so the final check for
        // "Exception" covers all the output.
        Assert.True(TestHost.WaitFor("RoomEdit3D", printed => output += printed));

        // The tutorial opens with the room; its steps open the drawing editor, fill the drawing and leave it.
        output += TestHost.Run("press NextStep", "wait", "press NextStep", "wait", "press NextStep", "wait");
        Assert.True(TestHost.WaitFor("DrawingEditor", printed => output += printed));
        output += TestHost.Run("press NextStep", "wait", "press NextStep", "wait");
        Assert.True(TestHost.WaitFor("RoomEdit3D", printed => output += printed));
        // The tutorial ends on its fifth card, back in the 3D room.
        Assert.Equal("Tutorial step 5", TestHost.Find<TutorialManager>().cardText.text);
        output += TestHost.Run("press QuitApplication");
        // Runs the engine until idle so the Quit event reaches the server before it is read.
        EngineHost.RunUntilIdle();

        Assert.DoesNotContain("Exception", output);
        foreach (var type in new[] { "Spec Loaded", "Tutorial_Step", "Quit" })
            Assert.All(Misc.Events(from, type), e => Assert.Equal("Untracked User", (string)e["user_id"]));
        // Each tutorial step is recorded once, in order from 1 to 5.
        Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, Misc.Events(from, "Tutorial_Step").Select(e => (long)e["event_properties"]["Step"]));
        Assert.Single(Misc.Events(from, "Quit"));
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
        // The session time is parsed as a TimeSpan and must fall between zero and one minute.
        Assert.InRange(session, TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }
}
