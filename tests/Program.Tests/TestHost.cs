using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using DORRATEC;
using Microsoft.AspNetCore.Builder;
using MySql.Data.MySqlClient;
using StandinServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// What the tests share: one server stand-in in this process (the programs reach it through
/// STANDIN_REDIRECT), a persistent-data folder of their own, the host loop, the catalogue database;
/// the main scene started, logged in and a spec opened as the user does; the server's API as the
/// web portal uses it.
/// </summary>
static class TestHost
{
    public const string User = "designer@northwind.example";
    public const string Password = "Spec-Builder-1";

    /// <summary>The app's guest account (the server's seed): its projects and specs are the demo rooms.</summary>
    public const string Guest = "demo-rooms@northwind.example";
    public const string GuestPassword = "Demo-Rooms-1";

    /// <summary>How long (real time) the tests wait for a state or a task: under load a web request may take that long.</summary>
    static readonly TimeSpan Patience = TimeSpan.FromSeconds(60);

    static WebApplication server;

    public static Store Server
    {
        get
        {
            if (server == null)
            {
                server = ServerApp.Start();
                Environment.SetEnvironmentVariable("STANDIN_REDIRECT", ServerApp.Address(server));
                string data = Path.Combine(Path.GetTempPath(), "program-tests-" + Environment.ProcessId);
                Environment.SetEnvironmentVariable("STANDIN_PERSISTENT_DATA", data);
                if (Environment.GetEnvironmentVariable("CATALOGUE_DB") == null)
                    Environment.SetEnvironmentVariable("CATALOGUE_DB", "Server=127.0.0.1;Port=3306;User ID=catalogue;Password=catalogue;Database=catalogue");
            }
            return ServerApp.StoreOf(server);
        }
    }

    /// <summary>
    /// Starts the asset tool as `start --asset-tool` does, as a new process would: no objects, and
    /// ATApplication's static registry empty. Returns what it printed until idle.
    /// </summary>
    public static string StartAssetTool()
    {
        _ = Server;
        EngineHost.Reset();
        var registry = (IDictionary)typeof(ATApplication).GetField("registeredInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        registry.Clear();
        return Host.Load("AssetToolScene");
    }

    /// <summary>Logs in to the asset tool with the seeded account (and the password given).</summary>
    public static string LogInAssetTool(string password = Password) => Run(
        "set ATLogin.UserName " + User,
        "set ATLogin.Password " + password,
        "press OnLoginButtonClicked",
        "wait");

    /// <summary>
    /// Starts the application as `start` does, as a new process would: no objects, no input held,
    /// no handlers of an earlier run's objects on EventManager's static events (its OnDisable skips
    /// them when StateManager went first), no drawing held or dragged, the pointer over no panel;
    /// the scene built, run until idle and the login screen shown. Not untilIdle: only built, the
    /// caller runs the frames (for a start that waits on the user). What it printed.
    /// </summary>
    public static string StartMain(bool untilIdle = true)
    {
        _ = Server;
        EngineHost.Reset();
        InputSimulation.Reset();
        EventManager.MouseDownEvent = null;
        EventManager.MouseUpEvent = null;
        EventManager.MouseMoveEvent = null;
        EventManager.ClickEvent = null;
        EventManager.DoubleClickEvent = null;
        EventManager.DraggingEvent = null;
        DrawingPlacer.movingObject = DrawingPlacer.draggingObject = DrawingPlacer.draggingGizmo = EventManager.isDragging = false;
        UnityEngine.EventSystems.EventSystem.hostPointerOverUI = false;
        if (!untilIdle)
        {
            EngineHost.LoadScene("MainScene", MainScene.Build);
            return "";
        }
        string output = Host.Load("MainScene");
        Assert.True(WaitFor("Login"), "no Login state");
        return output;
    }

    /// <summary>
    /// Types the account into the login screen and presses its login button (no password: the
    /// account's as <see cref="PasswordOf"/> knows it); then the spec list shows, unless the login
    /// is meant to fail. What it printed.
    /// </summary>
    public static string LogIn(string user = User, string password = null, bool succeeds = true)
    {
        string output = Run(
            "set UILoginManager.usernameField " + user,
            "set UILoginManager.passwordField " + (password ?? PasswordOf(user)),
            "press OnLoginButton");
        if (succeeds) Assert.True(WaitFor("SpecSelection", printed => output += printed), "no SpecSelection state:\n" + output);
        return output + Run("wait");
    }

    /// <summary>
    /// Picks the spec from the spec list (logged in) as the user does: its name searched, the list's
    /// pages turned until its card shows, the card pressed. What it printed.
    /// </summary>
    public static string PressSpecCard(string id)
    {
        string output = Run($"set UISpecSelectionManager.searchField \"{Server.Specs[long.Parse(id)].Data["name"]}\"", "wait");
        UISpecSelection card;
        while ((card = Object.FindObjectsOfType<UISpecSelection>().FirstOrDefault(c => c.specIdText.text == id)) == null)
        {
            var next = Find<UISpecSelectionManager>().nextPageButton;
            Assert.True(next.interactable, "spec " + id + " is not listed:\n" + output);
            output += Press(next) + Run("wait");
        }
        return output + Press(card, "OnSelected");
    }

    /// <summary>Opens the spec from the spec list (logged in) through its card: the 3D room shows. What it printed.</summary>
    public static string OpenSpec(string id)
    {
        string output = PressSpecCard(id) + Run("wait");
        Assert.True(WaitFor("RoomEdit3D", printed => output += printed), "no RoomEdit3D state:\n" + output);
        return output + Run("wait");
    }

    /// <summary>Starts the application, logs in with the seeded account and opens the spec from the spec list; what the opening printed.</summary>
    public static string Open(string id)
    {
        StartMain();
        LogIn();
        return OpenSpec(id);
    }

    /// <summary>
    /// Frames until the state machine is in the state: a second of game time, then until nothing
    /// is pending (web requests take real time), by turns, for up to a minute of real time.
    /// </summary>
    public static bool WaitFor(string state, Action<string> printed = null)
    {
        var clock = Stopwatch.StartNew();
        for (int round = 0; ; round++)
        {
            if (Run("call StateManager.isCurrentState " + state) == "True\n") return true;
            if (clock.Elapsed > Patience) return false;
            string output = Run(round % 2 == 0 ? "wait 1" : "wait");
            printed?.Invoke(output);
        }
    }

    /// <summary>Frames until the task is done (its continuations run inside them), for up to a minute of real time; its result.</summary>
    public static T Await<T>(Task<T> task)
    {
        Await((Task)task);
        return task.GetAwaiter().GetResult();
    }

    public static void Await(Task task)
    {
        var clock = Stopwatch.StartNew();
        while (!task.IsCompleted)
        {
            Assert.True(clock.Elapsed < Patience, "the job did not finish");
            EngineHost.Frame();
            if (!task.IsCompleted) Thread.Sleep(1);
        }
        task.GetAwaiter().GetResult();
    }

    /// <summary>Console commands through the host loop; what they printed.</summary>
    public static string Run(params string[] lines) => string.Concat(lines.Select(Host.Execute));

    /// <summary>A console `get`, without its line end.</summary>
    public static string Get(string path) => Run("get " + path).TrimEnd('\n');

    /// <summary>The scene's object of the type, active or not.</summary>
    public static T Find<T>() where T : Object =>
        Object.FindObjectOfType<T>() ?? (T)Array.Find(Resources.FindObjectsOfTypeAll<Object>(), o => o is T);

    /// <summary>Presses the object as `press` names it: by its name and its place among the active objects of that name, in scene order.</summary>
    public static string Press(Component target)
    {
        int index = Host.Shown(target.name).IndexOf(target.gameObject);
        Assert.True(index >= 0, target.name + " is not shown");
        return Run($"press \"{target.name}\" {index}");
    }

    /// <summary>Presses the button of that name (its handler's, as the scene names it) on or under the object, as `press` does.</summary>
    public static string Press(Component on, string button) =>
        Press(on.GetComponentsInChildren<Transform>().Single(t => t.name == button));

    /// <summary>The user turns the camera of the 3D room to look at the sink wall (+z) from inside, at eye height.</summary>
    public static void LookAtSinkWall()
    {
        var camera = Camera.main.transform;
        camera.parent.position = new Vector3(0, 0.9f, 0);
        camera.parent.eulerAngles = Vector3.zero;
        camera.localPosition = new Vector3(0, 0, -1);
        camera.localEulerAngles = Vector3.zero;
    }

    /// <summary>A name no other test's data has (the server lives for the whole run).</summary>
    public static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

    /// <summary>
    /// The start program in a process of its own (only a real command line reaches the launch
    /// link), with the commands on its standard input, then quit; what it printed.
    /// </summary>
    public static string Launch(string link, params string[] commands)
    {
        _ = Server;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(typeof(Host).Assembly.Location);
        start.ArgumentList.Add(link);
        start.Environment["STANDIN_PERSISTENT_DATA"] = Path.Combine(Path.GetTempPath(), "program-tests-start-" + Guid.NewGuid().ToString("N"));
        using var process = Process.Start(start);
        process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000), "start did not end");
        return output;
    }

    static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

    /// <summary>The password of an account: the seeded user's, the guest's, or the one the tests register accounts with.</summary>
    public static string PasswordOf(string user) => user == User ? Password : user == Guest ? GuestPassword : Seed.Password;

    /// <summary>The account's token from the server's login (one per account for the whole run).</summary>
    public static string Token(string user = User)
    {
        if (!tokens.TryGetValue(user, out string token))
            tokens[user] = token = (string)Api(HttpMethod.Post, "/login", new JsonObject { ["username"] = user, ["password"] = PasswordOf(user) }, null)["auth"]["token"];
        return token;
    }

    /// <summary>A call to the server's API as the web portal makes it, logged in as the user (none: no token); its payload.</summary>
    public static JsonNode Api(HttpMethod method, string path, JsonNode body, string user = User)
    {
        _ = Server;
        string token = user == null ? null : Token(user);
        using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("STANDIN_REDIRECT")) };
        var request = new HttpRequestMessage(method, path);
        request.Headers.Add("X-ATS-APP-ID", "standin-desktop-app");
        if (token != null) request.Headers.Add("X-ATS-TOKEN", token);
        if (body != null) request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
        using var response = http.Send(request);
        string text = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.IsSuccessStatusCode, path + ": " + text);
        return JsonNode.Parse(text)["payload"];
    }

    /// <summary>A catalogue product as the server lists it (a copy).</summary>
    public static JsonNode Product(long id) => Server.Products.First(p => (long)p["id"] == id).DeepClone();

    /// <summary>A new spec of the account, in the project if one is given; its id.</summary>
    public static string NewSpec(string name, long projectId = 0, string user = User)
    {
        string id = Api(HttpMethod.Post, "/spec", new JsonObject { ["name"] = name }, user)["spec"]["spec"][0]["id"].ToString();
        if (projectId != 0) Api(HttpMethod.Post, "/project/" + projectId + "/spec/" + id, null, user);
        return id;
    }

    /// <summary>A new drawing of the spec with the catalogue's products of the ids given; its id.</summary>
    public static string NewDrawing(string specId, string name, params long[] products) => NewDrawing(specId, name, products.Select(Product).ToArray());

    /// <summary>A new drawing of the spec with the products (as the server lists them); its id.</summary>
    public static string NewDrawing(string specId, string name, JsonNode[] products, string user = User)
    {
        string id = (string)Api(HttpMethod.Post, "/spec/" + specId + "/drawing", null, user)["spec"]["drawing"][0]["id"];
        Api(HttpMethod.Patch, "/spec/" + specId + "/drawing/" + id, new JsonObject { ["name"] = name, ["products"] = new JsonArray(products) }, user);
        return id;
    }

    /// <summary>The corners of a room of 2x by 2z metres round the middle, in the order its walls go.</summary>
    public static Vector3[] Rectangle(float x, float z) =>
        new[] { new Vector3(-x, 0, -z), new Vector3(-x, 0, z), new Vector3(x, 0, z), new Vector3(x, 0, -z) };

    /// <summary>A room through the corners, 2.75 m high, its walls bare, with the lights given (or none).</summary>
    public static RoomDefinition Room(string name, string id, Vector3[] corners, List<RoomDefinition.CustomLight> lights = null)
    {
        var walls = corners.Select(corner => new WallProperties(corner, new List<float>(), new List<Color>(), new List<MaterialTileObject>(), new List<int>(),
            false, false, new List<GameObject>(), new List<string>(), new List<Vector3>())).ToList();
        return new RoomDefinition(name, walls, id, Color.white, null, -1, null, 0, 0.15f, 2.75f, 0.1f, lights ?? new List<RoomDefinition.CustomLight>());
    }

    /// <summary>The scene's default room: the 4 m by 3 m "Rectangular Room".</summary>
    public static RoomDefinition RectangularRoom() => Room("Rectangular Room", "1", Rectangle(2, 1.5f));

    /// <summary>A spec's scene as the seeded user saves it: the rooms as its templates, the first one on show, no drawing placed.</summary>
    public static SpecSceneModel Scene(string specId, params RoomDefinition[] rooms)
    {
        var shown = new RoomDefinitionJson(rooms[0]);
        var scene = new SpecSceneModel(specId) { modifiedBy = 1001, currentRoomDefinition = shown };
        scene.roomTemplate.roomTitle = shown.roomName;
        scene.roomTemplate.currentRoomId = shown.roomId;
        scene.roomTemplate.lastRoomId = rooms.Length;
        scene.roomTemplate.roomDefinition = rooms.Select((room, i) => i == 0 ? shown : new RoomDefinitionJson(room)).ToArray();
        return scene;
    }

    /// <summary>An instance of the drawing placed in the room there, facing the room's inside from the sink wall (+z), at the standard height.</summary>
    public static SpecSceneModel.DrawingInstanceModel Placed(string drawingId, string instanceId, Vector3 position) => new SpecSceneModel.DrawingInstanceModel
    {
        drawingId = drawingId, drawingInstanceId = instanceId, drawingPosition = position, drawingRotation = new Vector3(0, 180, 0),
        mainProductOffsetHeight = new OffsetHeight(34f, OffsetHeight.HeightName.Standard, "34"),
        mainProductOffsetHeightName = OffsetHeight.HeightName.Standard,
    };

    /// <summary>Saves the spec's scene config on the server, as the application saves it.</summary>
    public static void SaveScene(SpecSceneModel scene, string user = User) =>
        Api(HttpMethod.Patch, "/spec/" + scene.specId + "/dorratecConfig", new JsonObject { ["config"] = JsonNode.Parse(JsonUtility.ToJson(scene)) }, user);
}

/// <summary>The catalogue database (CATALOGUE_DB): tests empty it and seed their own rows.</summary>
static class Catalogue
{
    static readonly string[] Tables = { "series", "product", "dorratecMedia", "seriesDorratecMedia", "productDorratecMedia",
        "dorratecMountingOffsets", "seriesDorratecMountingOffsets", "productDorratecMountingOffsets" };

    public static void Clear()
    {
        _ = TestHost.Server;
        foreach (var table in Tables) Exec("DELETE FROM " + table);
    }

    /// <summary>Runs SQL with values bound to @p0, @p1...; the first column of its rows, comma-separated.</summary>
    public static string Exec(string sql, params object[] values)
    {
        using var connection = new MySqlConnection(Environment.GetEnvironmentVariable("CATALOGUE_DB"));
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        using var reader = command.ExecuteReader();
        var rows = new System.Collections.Generic.List<string>();
        while (reader.Read()) rows.Add(reader[0].ToString());
        return string.Join(",", rows);
    }
}
