using System;
using StandinServer;

/// <summary>
/// The application as the tests of its shell and main UI run it (TestHost starts it, logs in and
/// opens specs): a seeded spec opened from the spec list, accounts of the seeded office.
/// </summary>
static class Shell
{
    /// <summary>Starts, logs in and opens the spec from the spec list, as the user does; what it printed.</summary>
    public static string Open(MainSceneTests.Seed.Made spec) => TestHost.Open(spec.Id);

    /// <summary>An account of the seeded office, not yet activated or with a password reset asked.</summary>
    public static Account Account(bool verified, string activationKey = null, string resetKey = null)
    {
        var server = TestHost.Server;
        string email = "user-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.test";
        long user = server.NextId();
        server.Users[user] = server.Users[1001].DeepClone().AsObject();
        server.Users[user]["email"] = email;
        server.UserOffice[user] = 101;
        return server.Accounts[email] = new Account { Email = email, Password = "Old-Pass-1", Verified = verified, UserId = user,
            ActivationKey = activationKey, ResetKey = resetKey };
    }
}
