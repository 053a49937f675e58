using DORRATEC.NetworkService;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The network jobs' scene: the application's main scene (its one RemoteDataService, whose Awake
/// adds the services, and what the jobs reach for), started through the host loop as the start
/// does (TestHost), its config from the server stand-in already applied.
/// </summary>
static class Net
{
    public static readonly string[] Materials = { "Vitreous China White", "Polished Chrome", "Brushed Stainless", "Matte Black" };

    public static RemoteDataService Scene(bool login = true)
    {
        TestHost.StartMain();
        var rds = Object.FindObjectOfType<RemoteDataService>();
        if (login) Assert.Equal(0, TestHost.Await(rds.Login(TestHost.User, TestHost.Password)));
        return rds;
    }

    /// <summary>Frames until nothing is pending (for the jobs that don't hand back a task).</summary>
    public static void Idle() => Assert.True(EngineHost.RunUntilIdle());
}
