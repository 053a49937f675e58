using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DORRATEC;
using TaltaTia.Remote.Types;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The start of the P–Z UI jobs: the application as `start` runs it (the main scene through the
/// host loop and the console's commands), logged in, a spec opened in the room; and the server's
/// API as the web portal uses it, for the accounts, specs and projects the jobs start from.
/// </summary>
static class Pz
{
    public const string Password = "Harbour-Pass-7";

    /// <summary>Starts the application; the login screen shows.</summary>
    public static void Start()
    {
        Load();
        Assert.True(WaitFor("Login"), "no Login state");
    }

    /// <summary>
    /// Starts the application as a new process would: the scene built, then run until idle (else
    /// the caller runs the frames, for a start that waits on the user).
    /// </summary>
    public static void Load(bool untilIdle = true)
    {
        _ = TestHost.Server;
        EngineHost.Reset();
        InputSimulation.Reset();
        // As in a new process: no handlers of an earlier run's objects on the static events.
        EventManager.MouseDownEvent = null;
        EventManager.MouseUpEvent = null;
        EventManager.MouseMoveEvent = null;
        EventManager.ClickEvent = null;
        EventManager.DoubleClickEvent = null;
        EventManager.DraggingEvent = null;
        if (untilIdle) Host.Load("MainScene");
        else EngineHost.LoadScene("MainScene", MainScene.Build);
    }

    /// <summary>Starts the application and logs in: the spec list shows.</summary>
    public static void LogIn(string user = TestHost.User, string password = TestHost.Password)
    {
        Start();
        Run("set UILoginManager.usernameField " + user,
            "set UILoginManager.passwordField " + password,
            "call UILoginManager.OnLoginButton");
        Assert.True(WaitFor("SpecSelection"), "no SpecSelection state");
        Run("wait");
    }

    /// <summary>Logs in, makes a spec and opens it from the spec list: the room shows.</summary>
    public static SpecResult OpenNewSpec(string name)
    {
        LogIn();
        var spec = Await(UIManager.Instance.remoteDataService.CreateNewSpecAsync(name));
        Run($"call UISpecSelectionManager.SelectSpec {spec.id} \"{name}\"");
        Assert.True(WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        Run("wait");
        return spec;
    }

    /// <summary>Console commands; what they printed.</summary>
    public static string Run(params string[] lines) => TestHost.Run(lines);

    /// <summary>A console `get`, without its line end.</summary>
    public static string Get(string path) => Run("get " + path).TrimEnd('\n');

    public static T Find<T>() where T : Object =>
        Object.FindObjectOfType<T>() ?? (T)Array.Find(Resources.FindObjectsOfTypeAll<Object>(), o => o is T);

    /// <summary>Frames (a second of game time at a time) until the state machine is in the state.</summary>
    public static bool WaitFor(string state)
    {
        for (int i = 0; i < 30; i++)
        {
            if (Run("call StateManager.isCurrentState " + state) == "True\n") return true;
            Run("wait 1");
        }
        return false;
    }

    /// <summary>Frames until the task is done, as the host loop runs them.</summary>
    public static T Await<T>(Task<T> task)
    {
        for (int i = 0; i < 3000 && !task.IsCompleted; i++) EngineHost.Frame();
        return task.GetAwaiter().GetResult();
    }

    /// <summary>A new verified account (with an office of its own); its e-mail.</summary>
    public static string NewAccount(string first = "Rowan", string last = "Hale")
    {
        string email = "pz-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@harbour.example";
        Send(HttpMethod.Post, "/registration", new JsonObject { ["email"] = email, ["password"] = Password, ["confirmPassword"] = Password,
            ["companyName"] = "Harbour Works", ["firstName"] = first, ["lastName"] = last }, null);
        Send(HttpMethod.Get, $"/verify/email/{Key(email)}/{email}", null, null);
        return email;
    }

    /// <summary>The key of the last mail the server sent to the address.</summary>
    public static string Key(string email)
    {
        string body = TestHost.Server.Outbox.Last(m => m.To == email).Body;
        return body.Substring(body.IndexOf("key=") + 4);
    }

    /// <summary>A new spec of the seeded account, made in the web portal; its id.</summary>
    public static long NewSpec(string name) => (long)Send(HttpMethod.Post, "/spec", new JsonObject { ["name"] = name })["spec"]["spec"][0]["id"];

    /// <summary>A new project (or masters) of the seeded account, in Toronto, with the specs of the ids given; as stored.</summary>
    public static JsonObject NewProject(string name, bool masters, params long[] specs)
    {
        var body = new JsonObject
        {
            ["name"] = name, ["area"] = 120,
            ["location"] = new JsonObject { ["city"] = Item(6167865, "Toronto"), ["province"] = Item(6093943, "Ontario"), ["country"] = Item(6251999, "Canada") },
            ["building"] = new JsonObject { ["buildingClasses"] = new JsonArray(new JsonObject { ["id"] = 1, ["value"] = "Commercial", ["buildingTypes"] = new JsonArray(Item(11, "Office")) }) },
            ["collaborators"] = new JsonArray(),
        };
        var project = Send(HttpMethod.Post, masters ? "/master-project/blank-spec" : "/project/blank-spec", body)["project"]["project"][0].AsObject();
        foreach (long spec in specs) Send(HttpMethod.Post, $"/project/{project["id"]}/spec/{spec}", null);
        return project;
    }

    /// <summary>A new spec of the seeded account with one drawing of the catalogue's products of the ids given; its id.</summary>
    public static long NewSpecWithDrawing(string name, string drawing, params long[] products)
    {
        long id = NewSpec(name);
        string drawingId = (string)Send(HttpMethod.Post, $"/spec/{id}/drawing", null)["spec"]["drawing"][0]["id"];
        var list = new JsonArray(products.Select(p => TestHost.Server.Products.First(x => (long)x["id"] == p).DeepClone()).ToArray());
        Send(HttpMethod.Patch, $"/spec/{id}/drawing/{drawingId}", new JsonObject { ["name"] = drawing, ["products"] = list });
        return id;
    }

    static JsonObject Item(long id, string value) => new JsonObject { ["id"] = id, ["value"] = value };

    /// <summary>A call to the server as the web portal makes it, logged in as the user (none: no token); its payload.</summary>
    public static JsonNode Send(HttpMethod method, string path, JsonNode body, string user = TestHost.User, string password = TestHost.Password)
    {
        _ = TestHost.Server;
        using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("STANDIN_REDIRECT")) };
        string token = user == null ? null : (string)Call(http, null, HttpMethod.Post, "/login", new JsonObject { ["username"] = user, ["password"] = password })["auth"]["token"];
        return Call(http, token, method, path, body);
    }

    static JsonNode Call(HttpClient http, string token, HttpMethod method, string path, JsonNode body)
    {
        var request = new HttpRequestMessage(method, path);
        request.Headers.Add("X-ATS-APP-ID", "standin-desktop-app");
        if (token != null) request.Headers.Add("X-ATS-TOKEN", token);
        if (body != null) request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
        using var response = http.Send(request);
        string text = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.IsSuccessStatusCode, path + ": " + text);
        return JsonNode.Parse(text)["payload"];
    }
}
