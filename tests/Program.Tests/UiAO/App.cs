using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;

/// <summary>The application as the user starts it (TestHost starts it and logs in): a spec of the account opened in the room.</summary>
static class App
{
    /// <summary>
    /// Logs in and opens a spec of the account in the room, as a row of the spec list does: a new
    /// one with a drawing of the seeded lavatory (made through the server's API, as the web
    /// portal would).
    /// </summary>
    public static long OpenSpec(string name)
    {
        long id = Seed.Spec(name);
        TestHost.Open(id.ToString());
        return id;
    }
}

/// <summary>Accounts and their data, made through the server's API as the web portal would.</summary>
static class Seed
{
    public const string Password = "Seeded-Pass-1";

    /// <summary>A spec of the seeded account with a drawing of the seeded lavatory.</summary>
    public static long Spec(string name, string user = TestHost.User)
    {
        string id = TestHost.NewSpec(name, user: user);
        TestHost.NewDrawing(id, "Sink wall", new[] { TestHost.Product(41001) }, user);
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
        return TestHost.Api(HttpMethod.Post, masters ? "/master-project/blank-spec" : "/project/blank-spec", body, user)["project"]["project"][0].AsObject();
    }

    /// <summary>The spec's saved scene: the 4 m by 3 m room, as the application saves a room (by no user of the office).</summary>
    public static void Room(long specId, string user = TestHost.User)
    {
        var scene = TestHost.Scene(specId.ToString(), TestHost.RectangularRoom());
        scene.modifiedBy = 0;
        TestHost.SaveScene(scene, user);
    }

    static JsonObject Item(long id, string value) => new JsonObject { ["id"] = id, ["value"] = value };

    /// <summary>A new account with an office of its own, not yet verified; its e-mail and activation key.</summary>
    public static (string Email, string Key) Registration()
    {
        string email = "newcomer-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@harbour.example";
        TestHost.Api(HttpMethod.Post, "/registration", new JsonObject { ["email"] = email, ["password"] = Password, ["companyName"] = "Harbour Works", ["firstName"] = "Ari" }, null);
        string mail = TestHost.Server.Outbox.Last(m => m.To == email).Body;
        return (email, mail.Substring(mail.IndexOf("key=") + 4));
    }

    /// <summary>A new verified account with an office of its own; its e-mail.</summary>
    public static string Account()
    {
        var (email, key) = Registration();
        TestHost.Api(HttpMethod.Get, $"/verify/email/{key}/{email}", null, null);
        return email;
    }
}
