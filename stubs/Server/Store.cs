// Stand-in for the remote REST server: everything it holds, in memory, filled from the seed data.
using System.Text;
using System.Text.Json.Nodes;

namespace StandinServer;

public sealed class Account
{
    public string Email;
    public string Password;
    public bool Verified;
    public long UserId;
    public string ActivationKey;
    public string ResetKey;
}

public sealed class StoredFile
{
    public string Id;
    public string MediaType;
    public string FileName;
    public byte[] Bytes;
    public string Uploaded;
    public long UserId;
}

/// <summary>A spec or master spec: its SpecResult JSON and the scene config stored for it.</summary>
public sealed class Spec
{
    public JsonObject Data;
    public long OfficeId;
    public bool Master;
    public string Created = J.Now();
    public long CreatedBy;
    public JsonObject Config;   // the dorratecConfig record, null until first saved
}

/// <summary>A project or master project: its ProjectResult JSON and the scene config stored for it.</summary>
public sealed class Project
{
    public JsonObject Data;
    public long OfficeId;
    public bool Master;
    public JsonObject Config;
}

public sealed class PrintJob
{
    public JsonObject Data;
    public int Reads;
    public string Contents;
}

public sealed record Mail(string To, string Subject, string Body);

/// <summary>A list added to by requests and read by others at the same time: reads see a copy.</summary>
public sealed class SharedList<T> : IEnumerable<T>
{
    readonly List<T> items = new();

    public void Add(T item) { lock (items) items.Add(item); }
    public int Count { get { lock (items) return items.Count; } }
    public T this[int index] { get { lock (items) return items[index]; } }
    public IEnumerator<T> GetEnumerator() { lock (items) return items.ToList().GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class Store
{
    // Seed data
    public readonly JsonObject Environments;
    public readonly JsonArray Apps;
    public readonly JsonObject Lists;
    public readonly JsonArray Categories;
    public readonly JsonObject CategoryFilters;
    public readonly JsonArray Rules;
    public readonly JsonArray MaterialBundles;
    public readonly JsonObject CoverImages;
    public readonly JsonObject Geo;

    // Catalogue, accounts and user data
    public readonly List<JsonObject> Series = new();
    public readonly List<JsonObject> Products = new();
    public readonly Dictionary<string, Account> Accounts = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<long, JsonObject> Users = new();
    public readonly Dictionary<long, long> UserOffice = new();
    public readonly Dictionary<long, JsonObject> Offices = new();
    public readonly Dictionary<string, Session> Sessions = new();
    public readonly Dictionary<long, Spec> Specs = new();
    public readonly Dictionary<long, Project> Projects = new();
    public readonly Dictionary<string, StoredFile> Files = new();
    public readonly Dictionary<string, PrintJob> PrintJobs = new();

    // What the server "sent" or was told: mails (activation and reset keys), analytics events, geo lookups.
    // Requests add to them while a test reads them.
    public readonly SharedList<Mail> Outbox = new();
    public readonly SharedList<JsonNode> AnalyticsEvents = new();
    public readonly SharedList<string> GeoLookups = new();

    long nextId = 100000;

    public long NextId() => ++nextId;

    public Store()
    {
        Environments = Load("environments.json").AsObject();

        var accounts = Load("accounts.json");
        Apps = accounts["apps"].AsArray();
        foreach (var office in accounts["offices"].AsArray())
            Offices[J.Long(office["id"])] = office.DeepClone().AsObject();
        foreach (var u in accounts["users"].AsArray())
        {
            var user = u.DeepClone().AsObject();
            long id = J.Long(user["id"]);
            Accounts[J.Str(user["email"])] = new Account
            {
                Email = J.Str(user["email"]),
                Password = J.Str(user["password"]),
                Verified = J.Bool(user["verified"]),
                UserId = id,
            };
            UserOffice[id] = J.Long(user["officeId"]);
            user.Remove("password");
            user.Remove("verified");
            user.Remove("officeId");
            Users[id] = user;
        }

        Lists = Load("lists.json").AsObject();
        Geo = Lists["geo"].AsObject();

        var catalogue = Load("catalogue.json");
        Categories = catalogue["categories"].AsArray();
        CategoryFilters = catalogue["categoryFilters"].AsObject();
        Rules = catalogue["rules"].AsArray();
        MaterialBundles = catalogue["materials"].AsArray();
        CoverImages = catalogue["coverImages"].AsObject();
        foreach (var s in catalogue["series"].AsArray()) Series.Add(s.DeepClone().AsObject());
        foreach (var p in catalogue["products"].AsArray()) Products.Add(p.DeepClone().AsObject());
        foreach (var f in catalogue["files"].AsArray()) AddSeedFile(f.AsObject());
    }

    void AddSeedFile(JsonObject f)
    {
        byte[] bytes;
        if (f["bundle"] != null)
            bytes = Encoding.UTF8.GetBytes(f["bundle"].ToJsonString());
        else if (f["width"] != null)
            bytes = Png.Blank((int)J.Long(f["width"]), (int)J.Long(f["height"]));
        else
            bytes = Encoding.UTF8.GetBytes(J.Str(f["text"]) ?? "");
        var id = J.Str(f["id"]);
        Files[id] = new StoredFile
        {
            Id = id,
            MediaType = J.Str(f["mediaType"]) ?? "application/octet-stream",
            FileName = J.Str(f["filename"]) ?? id,
            Bytes = bytes,
            Uploaded = J.Now(),
        };
    }

    static JsonNode Load(string name)
    {
        using var stream = typeof(Store).Assembly.GetManifestResourceStream("data/" + name)
            ?? throw new FileNotFoundException("seed data missing: " + name);
        return JsonNode.Parse(stream);
    }

    public bool IsApp(string appId)
    {
        foreach (var app in Apps)
            if (J.Str(app["appId"]) == appId) return true;
        return false;
    }

    public Session NewSession(string appId, long userId)
    {
        var s = new Session(Guid.NewGuid().ToString("N"), appId, userId);
        Sessions[s.Token] = s;
        return s;
    }

    /// <summary>A user's office; for the app's token (a guest), the office of the app's guest account, whose projects and specs are the demo rooms.</summary>
    public long OfficeOf(Session s)
    {
        long user = s.IsUser ? s.UserId : J.Long(Apps.FirstOrDefault(a => J.Str(a["appId"]) == s.AppId)?["guestUserId"]);
        return UserOffice.TryGetValue(user, out var o) ? o : 0;
    }

    /// <summary>CreatorData of a user: {firm:{id,type}, office:{id}, user:{id,name}}.</summary>
    public JsonObject Creator(long userId)
    {
        if (!Users.TryGetValue(userId, out var user)) return null;
        long officeId = UserOffice[userId];
        Offices.TryGetValue(officeId, out var office);
        return new JsonObject
        {
            ["firm"] = new JsonObject { ["id"] = office == null ? 0 : J.Long(office["firmId"]), ["type"] = "firm" },
            ["office"] = new JsonObject { ["id"] = officeId },
            ["user"] = new JsonObject { ["id"] = userId, ["name"] = $"{J.Str(user["firstName"])} {J.Str(user["lastName"])}".Trim() },
        };
    }

    public JsonObject FindProduct(long id) => Products.Find(p => J.Long(p["id"]) == id);
    public JsonObject FindSeries(long id) => Series.Find(s => J.Long(s["id"]) == id);

    /// <summary>The product type (category) entry of the seeded category list, or null.</summary>
    public JsonObject FindCategory(long id)
    {
        foreach (var group in Categories)
            foreach (var type in group["productTypes"].AsArray())
                if (J.Long(type["id"]) == id) return type.AsObject();
        return null;
    }

    public StoredFile AddFile(string mediaType, string fileName, byte[] bytes, long userId)
    {
        var f = new StoredFile
        {
            Id = Guid.NewGuid().ToString("N"),
            MediaType = mediaType,
            FileName = fileName,
            Bytes = bytes,
            Uploaded = J.Now(),
            UserId = userId,
        };
        Files[f.Id] = f;
        return f;
    }

    public void Send(string to, string subject, string body)
    {
        Outbox.Add(new Mail(to, subject, body));
        Console.WriteLine($"[server stand-in] mail to {to}: {subject} — {body}");
    }
}
