using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DORRATEC;
using DORRATEC.NetworkService;
using UnityEngine;
using Xunit;

/// <summary>
/// The network jobs' scene: the one RemoteDataService (its Awake adds the services) beside what the
/// jobs reach for (the UI hub that takes the app token, the spec builder with the material names,
/// the spec scene, analytics), against the server stand-in. The start's config runs once.
/// </summary>
static class Net
{
    public static readonly string[] Materials = { "Vitreous China White", "Polished Chrome", "Brushed Stainless", "Matte Black" };
    static bool configured;

    public static StandinServer.Store Server => TestHost.Server;

    public static RemoteDataService Scene(bool login = true)
    {
        _ = TestHost.Server;
        EngineHost.Reset();
        RemoteDataService rds = null;
        EngineHost.LoadScene("Network", () =>
        {
            rds = new GameObject("RemoteDataService").AddComponent<RemoteDataService>();
            // The application object, its start flow (which these tests drive themselves) held back.
            new GameObject("DorratecApplication").AddComponent<DorratecApplication>().enabled = false;
            var analytics = new GameObject("Analytics");
            analytics.AddComponent<AmplitudeAnalyticsHandler>();
            analytics.AddComponent<AnalyticsManager>();
            new GameObject("StateManager").AddComponent<StateManager>();
            new GameObject("UIManager").AddComponent<UIManager>();
            var builder = new GameObject("SpecBuilder").AddComponent<SpecBuilder>();
            builder.materialsDB = ScriptableObject.CreateInstance<MaterialManagerSO>();
            builder.materialsDB.materialLists = Materials.Select(n => new SharedMaterial { materialName = n }).ToList();
            new GameObject("SpecSceneManager").AddComponent<SpecSceneManager>();
        });
        if (!configured)
        {
            Run(ApiConfig.GetLocalConfig());
            configured = true;
        }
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
