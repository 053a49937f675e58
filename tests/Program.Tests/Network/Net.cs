using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using DORRATEC.NetworkService;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The network jobs' scene: the application's main scene (its one RemoteDataService, whose Awake
/// adds the services, and what the jobs reach for), loaded through the host loop as the start
/// does, its config from the server stand-in already applied.
/// </summary>
static class Net
{
    public static readonly string[] Materials = { "Vitreous China White", "Polished Chrome", "Brushed Stainless", "Matte Black" };

    public static StandinServer.Store Server => TestHost.Server;

    public static RemoteDataService Scene(bool login = true)
    {
        _ = TestHost.Server;
        EngineHost.Reset();
        InputSimulation.Reset();
        Host.Load("MainScene");
        var rds = Object.FindObjectOfType<RemoteDataService>();
        if (login) Assert.Equal(0, Run(rds.Login(TestHost.User, TestHost.Password)));
        return rds;
    }

    /// <summary>Runs frames until the task is done (its continuations run inside them).</summary>
    public static T Run<T>(Task<T> task)
    {
        Run((Task)task);
        return task.GetAwaiter().GetResult();
    }

    public static void Run(Task task)
    {
        var clock = Stopwatch.StartNew();
        while (!task.IsCompleted)
        {
            Assert.True(clock.Elapsed.TotalSeconds < 30, "the job did not finish");
            EngineHost.Frame();
            if (!task.IsCompleted) Thread.Sleep(1);
        }
        task.GetAwaiter().GetResult();
    }

    /// <summary>Frames until nothing is pending (for the jobs that don't hand back a task).</summary>
    public static void Idle() => Assert.True(EngineHost.RunUntilIdle());
}
