// Stand-in for the remote REST server: offices, users and collaborators.
using System.Text.Json.Nodes;

namespace StandinServer;

public static partial class Routes
{
    static readonly string[] UserFields = { "firstName", "lastName", "extension", "officePhone", "mobilePhone", "imageId", "jobTitle" };

    public static void MapAccount(RouteGroupBuilder userToken, Store s)
    {
        userToken.MapGet("/office/{id:long}", (HttpContext ctx, long id) =>
        {
            var session = ServerApp.SessionOf(ctx);
            if (id != s.OfficeOf(session) || !s.Offices.TryGetValue(id, out var office))
                return J.Error(ctx, 404, "no such office");
            return J.Ok(ctx, J.Wrap("account", new JsonObject { ["office"] = new JsonArray(office.DeepClone()) }));
        });

        userToken.MapGet("/user/{id:long}", (HttpContext ctx, long id) =>
        {
            var session = ServerApp.SessionOf(ctx);
            if (!s.Users.TryGetValue(id, out var user) || s.UserOffice[id] != s.OfficeOf(session))
                return J.Error(ctx, 404, "no such user");
            return J.Ok(ctx, J.Wrap("account", new JsonObject { ["user"] = new JsonArray(user.DeepClone()) }));
        });

        // Body: the whole UserResult. The e-mail address is the login name and stays.
        userToken.MapPatch("/user/{id:long}", async (HttpContext ctx, long id) =>
        {
            var session = ServerApp.SessionOf(ctx);
            if (id != session.UserId) return J.Error(ctx, 403, "a user can only change their own profile");
            if (J.Parse(await J.Body(ctx.Request)) is not JsonObject body) return J.Error(ctx, 400, "expected a user object");
            var user = s.Users[id];
            foreach (var field in UserFields)
                if (body.ContainsKey(field)) user[field] = body[field]?.DeepClone();
            return J.Ok(ctx, J.Wrap("account", new JsonObject { ["user"] = new JsonArray(user.DeepClone()) }));
        });

        userToken.MapGet("/collaborators/office/{id:long}", (HttpContext ctx, long id) =>
            J.Ok(ctx, J.Wrap("account", new JsonObject { ["collaborator"] = Collaborators(s, id, ServerApp.SessionOf(ctx).UserId) })));

        userToken.MapGet("/collaborators/user/{id:long}", (HttpContext ctx, long id) =>
        {
            if (!s.UserOffice.TryGetValue(id, out var officeId)) return J.Error(ctx, 404, "no such user");
            return J.Ok(ctx, J.Wrap("account", new JsonObject { ["collaborator"] = Collaborators(s, officeId, id) }));
        });
    }

    /// <summary>The other users of an office, as CollaboratorItem entries.</summary>
    static JsonArray Collaborators(Store s, long officeId, long exceptUserId)
    {
        var list = new JsonArray();
        s.Offices.TryGetValue(officeId, out var office);
        foreach (var (userId, user) in s.Users)
        {
            if (s.UserOffice[userId] != officeId || userId == exceptUserId) continue;
            list.Add(new JsonObject
            {
                ["company"] = office == null ? "" : J.Str(office["officeName"]),
                ["id"] = userId,
                ["name"] = $"{J.Str(user["firstName"])} {J.Str(user["lastName"])}".Trim(),
                ["permissions"] = "edit",
                ["phone"] = J.Str(user["officePhone"]),
                ["type"] = "user",
            });
        }
        return list;
    }
}
