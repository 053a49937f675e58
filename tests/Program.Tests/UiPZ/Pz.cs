using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using DORRATEC;
using TaltaTia.Remote.Types;

/// <summary>
/// The start of the P–Z UI jobs (TestHost starts the application and logs in): a spec made in the
/// application and opened in the room; and the accounts, specs and projects the jobs start from,
/// made through the server's API as the web portal would.
/// </summary>
static class Pz
{
    public const string Password = "Harbour-Pass-7";

    /// <summary>Starts the application, logs in, makes a spec there and opens it from the spec list: the room shows.</summary>
    public static SpecResult OpenNewSpec(string name)
    {
        TestHost.StartMain();
        TestHost.LogIn();
        var spec = TestHost.Await(UIManager.Instance.remoteDataService.CreateNewSpecAsync(name));
        TestHost.OpenSpec(spec.id.ToString());
        return spec;
    }

    /// <summary>A new verified account (with an office of its own); its e-mail.</summary>
    public static string NewAccount(string first = "Rowan", string last = "Hale")
    {
        string email = "pz-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@harbour.example";
        TestHost.Api(HttpMethod.Post, "/registration", new JsonObject { ["email"] = email, ["password"] = Password, ["confirmPassword"] = Password,
            ["companyName"] = "Harbour Works", ["firstName"] = first, ["lastName"] = last }, null);
        TestHost.Api(HttpMethod.Get, $"/verify/email/{Key(email)}/{email}", null, null);
        return email;
    }

    /// <summary>The key of the last mail the server sent to the address.</summary>
    public static string Key(string email)
    {
        string body = TestHost.Server.Outbox.Last(m => m.To == email).Body;
        return body.Substring(body.IndexOf("key=") + 4);
    }

    /// <summary>A new spec of the seeded account, made in the web portal; its id.</summary>
    public static long NewSpec(string name) => long.Parse(TestHost.NewSpec(name));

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
        var project = TestHost.Api(HttpMethod.Post, masters ? "/master-project/blank-spec" : "/project/blank-spec", body)["project"]["project"][0].AsObject();
        foreach (long spec in specs) TestHost.Api(HttpMethod.Post, $"/project/{project["id"]}/spec/{spec}", null);
        return project;
    }

    static JsonObject Item(long id, string value) => new JsonObject { ["id"] = id, ["value"] = value };
}
