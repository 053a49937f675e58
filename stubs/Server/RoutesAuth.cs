// Stand-in for the remote REST server: app config, app and user tokens, registration and passwords.
using System.Text.Json.Nodes;

namespace StandinServer;

public static partial class Routes
{
    static readonly (string Key, string Service)[] EndpointServices =
    {
        ("ENDPOINT_AUTH2", "auth-service"),
        ("ENDPOINT_ACCOUNT2", "account-service"),
        ("ENDPOINT_FILE2", "file-service"),
        ("ENDPOINT_IMAGE2", "image-service"),
        ("ENDPOINT_PRODUCT2", "product-service"),
        ("ENDPOINT_PROJECT2", "project-service"),
        ("ENDPOINT_SPEC2", "spec-service"),
        ("ENDPOINT_PIM", "pim-service"),
        ("ENDPOINT_LIST2", "list-service"),
        ("ENDPOINT_PRINT2", "print-service"),
    };

    /// <summary>
    /// The service endpoints of the environment the request was sent to: the auth host
    /// "auth-service.prod.service-api.example" gives "https://spec-service.prod.service-api.example"
    /// and so on. A request made straight to this server gets its own address for every service.
    /// </summary>
    static JsonObject EndpointsFor(HttpContext ctx)
    {
        string host = J.Host(ctx);
        string hostName = host.Split(':')[0];
        bool direct = System.Net.IPAddress.TryParse(hostName, out _) || hostName == "localhost" || !hostName.Contains('.');
        var endpoints = new JsonObject();
        foreach (var (key, service) in EndpointServices)
            endpoints[key] = direct
                ? $"{ctx.Request.Scheme}://{ctx.Request.Host}"
                : $"https://{service}{hostName[hostName.IndexOf('.')..]}";
        return endpoints;
    }

    static string AppIdOf(HttpContext ctx) => ctx.Request.Headers[J.AppIdHeader].ToString();

    public static void MapAuth(WebApplication app, RouteGroupBuilder anyToken, RouteGroupBuilder userToken, Store s)
    {
        // ENVIRONMENT_URI + /auth/app/config: the app's endpoints, id and white label for a web domain.
        app.MapPost("/auth/app/config", async (HttpContext ctx) =>
        {
            string appId = AppIdOf(ctx);
            JsonNode appEntry = null;
            foreach (var a in s.Apps)
                if (J.Str(a["appId"]) == appId) appEntry = a;
            if (appEntry == null) return J.Error(ctx, 403, "unknown app id");
            string text = await J.Body(ctx.Request);
            var body = J.Parse(text);
            string domain = body is JsonValue ? J.Str(body) : J.Str(J.Find(body, "domain", "webDomain", "url", "origin")) ?? text.Trim();
            return J.Ok(ctx, J.Wrap("auth", new JsonObject
            {
                ["appId"] = appId,
                ["domain"] = domain,
                ["env"] = new JsonArray(EndpointsFor(ctx)),
                ["app"] = new JsonArray(appEntry["whiteLabel"].DeepClone()),
            }));
        });

        app.MapPost("/app/authorize", (HttpContext ctx) =>
        {
            string appId = AppIdOf(ctx);
            if (!s.IsApp(appId)) return J.Error(ctx, 403, "unknown app id");
            return J.Ok(ctx, J.Wrap("auth", new JsonObject { ["token"] = s.NewSession(appId, 0).Token }));
        });

        // JSON {"username","password"} from the application, a form from the pipeline's AuthRequest.
        app.MapPost("/login", async (HttpContext ctx) =>
        {
            var body = J.Parse(await J.Body(ctx.Request));
            string username = J.Str(J.Find(body, "username", "email"));
            string password = J.Str(J.Find(body, "password"));
            if (username == null || !s.Accounts.TryGetValue(username, out var account) || account.Password != password)
                return J.Error(ctx, 403, "incorrect username or password");
            if (!account.Verified)
                return J.Error(ctx, 403, "the account's e-mail address is not verified yet");
            var session = s.NewSession(AppIdOf(ctx), account.UserId);
            return J.Ok(ctx, J.Wrap("auth", new JsonObject { ["token"] = session.Token }));
        });

        anyToken.MapGet("/verify/token", (HttpContext ctx) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var info = new JsonObject { ["uid"] = 0, ["username"] = null, ["email"] = null, ["office_id"] = 0 };
            var identity = new JsonObject { ["given_name"] = null, ["family_name"] = null };
            if (session.IsUser)
            {
                var user = s.Users[session.UserId];
                info = new JsonObject
                {
                    ["uid"] = session.UserId,
                    ["username"] = J.Str(user["email"]),
                    ["email"] = J.Str(user["email"]),
                    ["office_id"] = s.UserOffice[session.UserId],
                };
                identity = new JsonObject { ["given_name"] = J.Str(user["firstName"]), ["family_name"] = J.Str(user["lastName"]) };
            }
            return J.Ok(ctx, J.Wrap("auth", new JsonObject
            {
                ["verify_token"] = true,
                ["user"] = new JsonObject
                {
                    ["user"] = info,
                    ["claims"] = new JsonObject { ["identity"] = identity },
                },
            }));
        });

        app.MapPost("/emailexists", async (HttpContext ctx) =>
        {
            string email = J.Str(J.Find(J.Parse(await J.Body(ctx.Request)), "email")) ?? "";
            bool exists = s.Accounts.TryGetValue(email, out var account);
            var status = new JsonArray();
            if (exists) status.Add(account.Verified ? "active" : "inactive");
            return J.Ok(ctx, J.Wrap("auth", new JsonObject { ["isUnique"] = !exists, ["status"] = status }));
        });

        // Creates the account (unverified), its user and an office for its company; the
        // activation key goes out by "mail" (Store.Outbox).
        app.MapPost("/registration", async (HttpContext ctx) =>
        {
            var body = J.Parse(await J.Body(ctx.Request));
            string email = J.Str(J.Find(body, "email"));
            string password = J.Str(J.Find(body, "password"));
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                return J.Error(ctx, 400, "email and password are required");
            string confirm = J.Str(J.Find(body, "confirmPassword"));
            if (confirm != null && confirm != password)
                return J.Error(ctx, 400, "the passwords differ");
            if (s.Accounts.ContainsKey(email))
                return J.Error(ctx, 409, "an account with this e-mail exists");

            long officeId = s.NextId();
            s.Offices[officeId] = new JsonObject
            {
                ["id"] = officeId,
                ["officeName"] = J.Str(J.Find(body, "companyName")) ?? "",
                ["address1"] = J.Str(J.Find(body, "address")) ?? "",
                ["address2"] = "",
                ["phone"] = "",
                ["fax"] = "",
                ["tollfree"] = "",
                ["postalZip"] = J.Str(J.Find(body, "postalZip")) ?? "",
                ["imageId"] = "",
                ["firmId"] = s.NextId(),
                ["firmTypeId"] = J.Long(J.Find(body, "firmTypeId")),
                ["headOffice"] = 1,
                ["deleted"] = 0,
                ["status"] = "active",
                ["language"] = "English",
                ["createdDate"] = J.Now(),
                ["location"] = new JsonObject
                {
                    ["address1"] = J.Str(J.Find(body, "address")) ?? "",
                    ["country"] = new JsonObject { ["id"] = J.Long(J.Find(body, "countryId")), ["value"] = J.Str(J.Find(body, "countryName")) },
                    ["province"] = new JsonObject { ["id"] = J.Long(J.Find(body, "provinceId")), ["value"] = J.Str(J.Find(body, "provinceName")) },
                    ["city"] = new JsonObject { ["id"] = J.Long(J.Find(body, "cityId")), ["value"] = J.Str(J.Find(body, "cityName")) },
                    ["zipcode"] = J.Str(J.Find(body, "postalZip")) ?? "",
                },
            };
            long userId = s.NextId();
            s.Users[userId] = new JsonObject
            {
                ["id"] = userId,
                ["firstName"] = J.Str(J.Find(body, "firstName")) ?? "",
                ["lastName"] = J.Str(J.Find(body, "lastName")) ?? "",
                ["extension"] = "",
                ["officePhone"] = "",
                ["mobilePhone"] = "",
                ["email"] = email,
                ["imageId"] = "",
                ["jobTitle"] = J.Str(J.Find(body, "jobTitle")) ?? "",
            };
            s.UserOffice[userId] = officeId;
            var account = new Account { Email = email, Password = password, UserId = userId, ActivationKey = Guid.NewGuid().ToString("N") };
            s.Accounts[email] = account;
            s.Send(email, "Activate your account", $"key={account.ActivationKey}");
            return J.Ok(ctx, J.Wrap("auth", new JsonObject { ["success"] = true, ["userId"] = userId }), 201);
        });

        app.MapGet("/verify/email/{key}/{email}", (HttpContext ctx, string key, string email) =>
        {
            if (!s.Accounts.TryGetValue(email, out var account) || account.ActivationKey == null || account.ActivationKey != key)
                return J.Success(ctx, "auth", false, 400);
            account.Verified = true;
            account.ActivationKey = null;
            return J.Success(ctx, "auth", true);
        });

        app.MapPost("/resendActivation", async (HttpContext ctx) =>
        {
            string email = J.Str(J.Find(J.Parse(await J.Body(ctx.Request)), "email")) ?? "";
            if (!s.Accounts.TryGetValue(email, out var account) || account.Verified)
                return J.Success(ctx, "auth", false, 400);
            account.ActivationKey ??= Guid.NewGuid().ToString("N");
            s.Send(email, "Activate your account", $"key={account.ActivationKey}");
            return J.Success(ctx, "auth", true);
        });

        // Answers alike whether or not the address is known; only a known one gets a reset key.
        app.MapPost("/forgotpassword", async (HttpContext ctx) =>
        {
            string email = J.Str(J.Find(J.Parse(await J.Body(ctx.Request)), "email")) ?? "";
            if (s.Accounts.TryGetValue(email, out var account))
            {
                account.ResetKey = Guid.NewGuid().ToString("N");
                s.Send(email, "Reset your password", $"key={account.ResetKey}");
            }
            return J.Success(ctx, "auth", true);
        });

        app.MapPost("/resetpassword", async (HttpContext ctx) =>
        {
            var body = J.Parse(await J.Body(ctx.Request));
            string key = J.Str(J.Find(body, "key"));
            string password = J.Str(J.Find(body, "password"));
            Account account = null;
            foreach (var a in s.Accounts.Values)
                if (a.ResetKey != null && a.ResetKey == key) account = a;
            if (account == null || string.IsNullOrEmpty(password))
                return J.Success(ctx, "auth", false, 400);
            account.Password = password;
            account.ResetKey = null;
            return J.Success(ctx, "auth", true);
        });

        userToken.MapPost("/verify/password", async (HttpContext ctx) =>
        {
            string password = J.Str(J.Find(J.Parse(await J.Body(ctx.Request)), "password"));
            return J.Success(ctx, "auth", AccountOf(s, ServerApp.SessionOf(ctx)).Password == password);
        });

        userToken.MapPost("/setpassword", async (HttpContext ctx) =>
        {
            var body = J.Parse(await J.Body(ctx.Request));
            var account = AccountOf(s, ServerApp.SessionOf(ctx));
            string current = J.Str(J.Find(body, "password"));
            string next = J.Str(J.Find(body, "passwordNew"));
            if (account.Password != current || string.IsNullOrEmpty(next))
                return J.Success(ctx, "auth", false, 400);
            account.Password = next;
            return J.Success(ctx, "auth", true);
        });
    }

    static Account AccountOf(Store s, Session session)
    {
        foreach (var a in s.Accounts.Values)
            if (a.UserId == session.UserId) return a;
        return null;
    }
}
