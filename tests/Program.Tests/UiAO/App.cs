using System;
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
/// The application as the user starts it: the main scene through the host loop, the console's
/// commands, logged in with the seeded account, a spec opened in the room.
/// </summary>
static class App
{
    /// <summary>Starts the application and waits for the login screen.</summary>
    public static void Start()
    {
        _ = TestHost.Server;
        EngineHost.Reset();
        InputSimulation.Reset();
        Host.Load("MainScene");
        Assert.True(WaitFor("Login"), "no Login state");
    }

    /// <summary>Starts the application and logs in (the seeded account, or another): the spec list shows.</summary>
    public static void LogIn(string user = TestHost.User)
    {
        Start();
        Run("set UILoginManager.usernameField " + user,
            "set UILoginManager.passwordField " + (user == TestHost.User ? TestHost.Password : Seed.Password),
            "call UILoginManager.OnLoginButton");
        Assert.True(WaitFor("SpecSelection"), "no SpecSelection state");
        Run("wait");
    }

    /// <summary>
    /// Logs in and opens a spec of the account in the room, as a row of the spec list does: a new
    /// one with a drawing of the seeded lavatory (made through the server's API, as the web
    /// portal would).
    /// </summary>
    public static long OpenSpec(string name)
    {
        long id = Seed.Spec(name);
        LogIn();
        Run($"call UISpecSelectionManager.SelectSpec {id} \"{name}\"");
        Assert.True(WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        Run("wait");
        return id;
    }

    /// <summary>A name no other test's data has (the server lives for the whole run).</summary>
    public static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

    /// <summary>Console commands; what they printed.</summary>
    public static string Run(params string[] lines) => TestHost.Run(lines);

    /// <summary>A console `get`, without its line end.</summary>
    public static string Get(string path) => Run("get " + path).TrimEnd('\n');

    public static T Find<T>() where T : Object =>
        Object.FindObjectOfType<T>() ?? (T)Array.Find(Resources.FindObjectsOfTypeAll<Object>(), o => o is T);

    // Frames (a second of game time at a time) until the state machine is in the state.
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
}

/// <summary>Accounts and their data, made through the server's API as the web portal would.</summary>
static class Seed
{
    public const string Password = "Seeded-Pass-1";

    /// <summary>The app's guest account (the server's seed): its projects and specs are the demo rooms.</summary>
    public const string Guest = "demo-rooms@northwind.example";

    /// <summary>A spec of the seeded account with a drawing of the seeded lavatory.</summary>
    public static long Spec(string name, string user = TestHost.User)
    {
        string id = Send(HttpMethod.Post, "/spec", new JsonObject { ["name"] = name }, user)["spec"]["spec"][0]["id"].ToString();
        string drawingId = (string)Send(HttpMethod.Post, "/spec/" + id + "/drawing", null, user)["spec"]["drawing"][0]["id"];
        var lavatory = TestHost.Server.Products.First(p => (long)p["id"] == 41001).DeepClone();
        Send(HttpMethod.Patch, "/spec/" + id + "/drawing/" + drawingId, new JsonObject { ["name"] = "Sink wall", ["products"] = new JsonArray(lavatory) }, user);
        return long.Parse(id);
    }

    /// <summary>A project (or masters) of the account, with its blank spec, as the portal's form sends it.</summary>
    public static JsonObject Project(string name, bool masters = false, string buildingClass = null, string user = TestHost.User, params string[] collaborators)
    {
        var body = new JsonObject
        {
            ["name"] = name, ["area"] = 90,
            ["location"] = new JsonObject { ["city"] = Item(6167865, "Toronto"), ["province"] = Item(6093943, "Ontario"), ["country"] = Item(6251999, "Canada") },
            ["building"] = new JsonObject { ["buildingClasses"] = buildingClass == null ? new JsonArray()
                : new JsonArray(new JsonObject { ["id"] = 1, ["value"] = buildingClass, ["buildingTypes"] = new JsonArray(Item(11, "Office")) }) },
            ["collaborators"] = new JsonArray(collaborators.Select(c => (JsonNode)new JsonObject { ["email"] = c, ["specPermission"] = "owner" }).ToArray()),
        };
        return Send(HttpMethod.Post, masters ? "/master-project/blank-spec" : "/project/blank-spec", body, user)["project"]["project"][0].AsObject();
    }

    /// <summary>The spec's saved scene: the 4 m by 3 m room, as the application saves a room.</summary>
    public static void Room(long specId, string user = TestHost.User)
    {
        var walls = new System.Collections.Generic.List<WallProperties>();
        foreach (var point in new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) })
            walls.Add(new WallProperties(point, new System.Collections.Generic.List<float>(), new System.Collections.Generic.List<Color>(), new System.Collections.Generic.List<MaterialTileObject>(),
                new System.Collections.Generic.List<int>(), false, false, new System.Collections.Generic.List<GameObject>(), new System.Collections.Generic.List<string>(), new System.Collections.Generic.List<Vector3>()));
        var room = new RoomDefinitionJson(new RoomDefinition("Rectangular Room", walls, "1", Color.white, null, -1, null, 0, 0.15f, 2.75f, 0.1f, new System.Collections.Generic.List<RoomDefinition.CustomLight>()));
        var scene = new SpecSceneModel(specId.ToString()) { currentRoomDefinition = room };
        scene.roomTemplate.roomTitle = room.roomName;
        scene.roomTemplate.currentRoomId = room.roomId;
        scene.roomTemplate.lastRoomId = 1;
        scene.roomTemplate.roomDefinition = new[] { room };
        Send(HttpMethod.Patch, "/spec/" + specId + "/dorratecConfig", new JsonObject { ["config"] = JsonNode.Parse(JsonUtility.ToJson(scene)) }, user);
    }

    static JsonObject Item(long id, string value) => new JsonObject { ["id"] = id, ["value"] = value };

    /// <summary>A new account with an office of its own, not yet verified; its e-mail and activation key.</summary>
    public static (string Email, string Key) Registration()
    {
        string email = "newcomer-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@harbour.example";
        Send(HttpMethod.Post, "/registration", new JsonObject { ["email"] = email, ["password"] = Password, ["companyName"] = "Harbour Works", ["firstName"] = "Ari" }, null);
        string mail = TestHost.Server.Outbox.Last(m => m.To == email).Body;
        return (email, mail.Substring(mail.IndexOf("key=") + 4));
    }

    /// <summary>A new verified account with an office of its own; its e-mail.</summary>
    public static string Account()
    {
        var (email, key) = Registration();
        Send(HttpMethod.Get, $"/verify/email/{key}/{email}", null, null);
        return email;
    }

    public static JsonNode Send(HttpMethod method, string path, JsonNode body, string user = TestHost.User)
    {
        _ = TestHost.Server;
        using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("STANDIN_REDIRECT")) };
        string token = null;
        if (user != null && !tokens.TryGetValue(user, out token))
            tokens[user] = token = (string)Call(http, null, HttpMethod.Post, "/login",
                new JsonObject { ["username"] = user, ["password"] = user == TestHost.User ? TestHost.Password : user == Guest ? "Demo-Rooms-1" : Password })["auth"]["token"];
        return Call(http, token, method, path, body);
    }

    static readonly System.Collections.Generic.Dictionary<string, string> tokens = new System.Collections.Generic.Dictionary<string, string>();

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
