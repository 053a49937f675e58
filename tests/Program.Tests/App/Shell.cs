using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using DORRATEC;
using StandinServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The application as the tests of its shell and main UI run it: the main scene through the host
/// loop, the seeded account logged in from the login screen, a spec opened from the spec list; or
/// the start program in a process of its own for a launch link.
/// </summary>
static class Shell
{
    public static Store Server => TestHost.Server;

    public static void Start()
    {
        _ = TestHost.Server;
        EngineHost.Reset();
        InputSimulation.Reset();
        // As in a new process: the statics an earlier run's scene left set (EventManager's
        // OnDisable skips its handlers when StateManager went first; a drawing left held).
        EventManager.MouseDownEvent = null;
        EventManager.MouseUpEvent = null;
        EventManager.MouseMoveEvent = null;
        EventManager.ClickEvent = null;
        EventManager.DoubleClickEvent = null;
        EventManager.DraggingEvent = null;
        DrawingPlacer.draggingObject = DrawingPlacer.draggingGizmo = DrawingPlacer.movingObject = false;
        Host.Load("MainScene");
        Assert.True(WaitFor("Login"), "no Login state");
    }

    /// <summary>Console commands; what they printed.</summary>
    public static string Run(params string[] lines) => TestHost.Run(lines);

    // Frames (a second of game time at a time) until the state machine is in the state.
    public static bool WaitFor(string state)
    {
        for (int i = 0; i < 30; i++)
        {
            if (StateManager.Instance.isCurrentState(Enum.Parse<DORRATECState>(state))) return true;
            Run("wait 1");
        }
        return false;
    }

    /// <summary>Types the account into the login screen and presses its login button.</summary>
    public static string LogIn(string user = TestHost.User, string password = TestHost.Password) => Run(
        "set UILoginManager.usernameField " + user,
        "set UILoginManager.passwordField " + password,
        "call UILoginManager.OnLoginButton",
        "wait");

    /// <summary>Starts, logs in and opens the spec from the spec list, as the user does; what it printed.</summary>
    public static string Open(MainSceneTests.Seed.Made spec)
    {
        Start();
        LogIn();
        Assert.True(WaitFor("SpecSelection"), "no SpecSelection state");
        string output = Run("call UISpecSelectionManager.SelectSpec " + spec.Id + " \"" + spec.Name + "\"", "wait");
        Assert.True(WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        return output + Run("wait");
    }

    public static T Find<T>() where T : UnityEngine.Object =>
        UnityEngine.Object.FindObjectOfType<T>() ?? (T)Array.Find(Resources.FindObjectsOfTypeAll<UnityEngine.Object>(), o => o is T);

    /// <summary>
    /// The start program in a process of its own (only a real command line reaches the launch
    /// link), with the commands on its standard input; what it printed.
    /// </summary>
    public static string Launch(string link, params string[] commands)
    {
        _ = TestHost.Server;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(typeof(Host).Assembly.Location);
        start.ArgumentList.Add(link);
        start.Environment["STANDIN_PERSISTENT_DATA"] = Path.Combine(Path.GetTempPath(), "program-tests-app-" + Guid.NewGuid().ToString("N"));
        using var process = Process.Start(start);
        process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000), "start did not end");
        return output;
    }

    /// <summary>An account of the seeded office, not yet activated or with a password reset asked.</summary>
    public static Account Account(bool verified, string activationKey = null, string resetKey = null)
    {
        string email = "user-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.test";
        long user = Server.NextId();
        Server.Users[user] = Server.Users[1001].DeepClone().AsObject();
        Server.Users[user]["email"] = email;
        Server.UserOffice[user] = 101;
        return Server.Accounts[email] = new Account { Email = email, Password = "Old-Pass-1", Verified = verified, UserId = user,
            ActivationKey = activationKey, ResetKey = resetKey };
    }

    /// <summary>
    /// A spec of the seeded account with a drawing of the catalogue's products, made through the
    /// server's API as the web portal would; its id and the drawing's.
    /// </summary>
    public static (string spec, string drawing) Spec(string name, string drawingName, params long[] products)
    {
        string id = Api(HttpMethod.Post, "/spec", new JsonObject { ["name"] = name })["spec"]["spec"][0]["id"].ToString();
        string drawing = (string)Api(HttpMethod.Post, "/spec/" + id + "/drawing", null)["spec"]["drawing"][0]["id"];
        var rows = new JsonArray();
        foreach (long product in products) rows.Add(Server.Products.First(p => (long)p["id"] == product).DeepClone());
        Api(HttpMethod.Patch, "/spec/" + id + "/drawing/" + drawing, new JsonObject { ["name"] = drawingName, ["products"] = rows });
        return (id, drawing);
    }

    /// <summary>Starts, logs in and opens the spec from the spec list.</summary>
    public static string Open(string specId, string name) => Open(new MainSceneTests.Seed.Made(specId, name, null, null));

    /// <summary>A call to the server's API as the seeded user, as the web portal makes it; the payload.</summary>
    public static JsonNode Api(HttpMethod method, string path, JsonNode body)
    {
        using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("STANDIN_REDIRECT")) };
        string token = (string)Send(http, null, HttpMethod.Post, "/login", new JsonObject { ["username"] = TestHost.User, ["password"] = TestHost.Password })["auth"]["token"];
        return Send(http, token, method, path, body);
    }

    static JsonNode Send(HttpClient http, string token, HttpMethod method, string path, JsonNode body)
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
