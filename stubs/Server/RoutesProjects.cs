// Stand-in for the remote REST server: projects and master projects, their specs and scene configs.
using System.Text.Json.Nodes;

namespace StandinServer;

public static partial class Routes
{
    /// <summary>Fields of a project that a PATCH (the whole ProjectResult) may change.</summary>
    static readonly string[] ProjectFields = { "name", "address", "area", "bidDate", "building", "location", "phase", "collaborators", "permission", "specPermission", "quotePermission" };

    public static void MapProjects(RouteGroupBuilder anyToken, RouteGroupBuilder userToken, Store s)
    {
        anyToken.MapPost("/search/projects", async Task<IResult> (HttpContext ctx) => SearchProjects(ctx, s, await J.Body(ctx.Request), false));
        userToken.MapPost("/search/master-projects", async Task<IResult> (HttpContext ctx) => SearchProjects(ctx, s, await J.Body(ctx.Request), true));

        userToken.MapPost("/project/blank-spec", async Task<IResult> (HttpContext ctx) => CreateProject(ctx, s, await J.Body(ctx.Request), false));
        userToken.MapPost("/master-project/blank-spec", async Task<IResult> (HttpContext ctx) => CreateProject(ctx, s, await J.Body(ctx.Request), true));

        anyToken.MapGet("/project/{id:long}", (HttpContext ctx, long id) => GetProject(ctx, s, id, false));
        userToken.MapGet("/master-project/{id:long}", (HttpContext ctx, long id) => GetProject(ctx, s, id, true));

        userToken.MapPatch("/project/{id:long}", async (HttpContext ctx, long id) => EditProject(ctx, s, id, false, await J.Body(ctx.Request)));
        userToken.MapPatch("/master-project/{id:long}", async (HttpContext ctx, long id) => EditProject(ctx, s, id, true, await J.Body(ctx.Request)));

        userToken.MapDelete("/project/{id:long}", (HttpContext ctx, long id) => DeleteProject(ctx, s, id, false));
        userToken.MapDelete("/master-project/{id:long}", (HttpContext ctx, long id) => DeleteProject(ctx, s, id, true));

        userToken.MapPost("/project/{projectId:long}/spec/{specId:long}", (HttpContext ctx, long projectId, long specId) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var project = FindProject(s, session, projectId, false);
            var spec = FindSpec(s, session, specId, false);
            if (project == null || spec == null) return J.Error(ctx, 404, "no such project or spec");
            LinkSpec(s, project, spec);
            return J.Ok(ctx, J.Wrap("project", J.Wrap("project", new JsonArray(project.Data.DeepClone()))));
        });

        // Copies every spec of the master (drawings, scene configs) into the project.
        userToken.MapPost("/master-project/{masterId:long}/project/{projectId:long}", (HttpContext ctx, long masterId, long projectId) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var master = FindProject(s, session, masterId, true);
            var project = FindProject(s, session, projectId, false);
            if (master == null || project == null) return J.Error(ctx, 404, "no such master or project");
            foreach (var entry in master.Data["specs"].AsArray().ToList())
                if (s.Specs.TryGetValue(J.Long(entry["id"]), out var source))
                    LinkSpec(s, project, CopySpec(s, session, source, projectId, false));
            Touch(s, project, session);
            return J.Ok(ctx, J.Wrap("project", J.Wrap("project", new JsonArray(project.Data.DeepClone()))));
        });

        userToken.MapPost("/master-project/{id:long}/duplicate", (HttpContext ctx, long id) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var master = FindProject(s, session, id, true);
            if (master == null) return J.Error(ctx, 404, "no such master project");
            long newId = s.NextId();
            var copy = new Project { OfficeId = master.OfficeId, Master = true, Data = master.Data.DeepClone().AsObject() };
            copy.Data["id"] = newId;
            copy.Data["name"] = $"{J.Str(master.Data["name"])} (copy)";
            copy.Data["specs"] = new JsonArray();
            copy.Data["createdBy"] = s.Creator(session.UserId);
            copy.Data["createdDate"] = J.Now();
            copy.Config = master.Config?.DeepClone().AsObject();
            if (copy.Config != null) copy.Config["referenceId"] = newId.ToString();
            Touch(s, copy, session);
            s.Projects[newId] = copy;
            foreach (var entry in master.Data["specs"].AsArray().ToList())
                if (s.Specs.TryGetValue(J.Long(entry["id"]), out var source))
                    LinkSpec(s, copy, CopySpec(s, session, source, newId, true));
            return J.Ok(ctx, J.Wrap("project", J.Wrap("project", new JsonArray(copy.Data.DeepClone()))), 201);
        });

        anyToken.MapGet("/project/{id:long}/dorratecConfig", (HttpContext ctx, long id) =>
        {
            var project = FindProject(s, ServerApp.SessionOf(ctx), id, null);
            if (project == null) return J.Error(ctx, 404, "no such project");
            return J.Ok(ctx, J.Wrap("project", J.Wrap("dorratecConfig", ProjectConfig(project))));
        });

        // Body: {"config":[ProjectSceneModel]}, kept as sent.
        userToken.MapPatch("/project/{id:long}/dorratecConfig", async (HttpContext ctx, long id) =>
        {
            var project = FindProject(s, ServerApp.SessionOf(ctx), id, null);
            if (project == null) return J.Error(ctx, 404, "no such project");
            var body = J.Parse(await J.Body(ctx.Request));
            if (body?["config"] is not JsonArray config) return J.Error(ctx, 400, "expected {\"config\":[…]}");
            var record = ProjectConfig(project);
            record["config"] = config.DeepClone();
            record["modifiedDate"] = J.Now();
            project.Config = record;
            return J.Ok(ctx, J.Wrap("project", J.Wrap("dorratecConfig", record.DeepClone())));
        });
    }

    static Project FindProject(Store s, Session session, long id, bool? master)
    {
        if (!s.Projects.TryGetValue(id, out var project)) return null;
        if (master != null && project.Master != master) return null;
        if (project.OfficeId != s.OfficeOf(session)) return null;
        return project;
    }

    static void Touch(Store s, Project project, Session session)
    {
        project.Data["modifiedDate"] = J.Now();
        project.Data["modifiedBy"] = s.Creator(session.UserId);
        project.Data["doneBy"] = s.Creator(session.UserId);
    }

    /// <summary>Puts the spec in the project (out of any other), keeping the project's {id, name} list.</summary>
    static void LinkSpec(Store s, Project project, Spec spec)
    {
        long specId = J.Long(spec.Data["id"]);
        if (s.Projects.TryGetValue(J.Long(spec.Data["projectId"]), out var previous))
        {
            var old = previous.Data["specs"].AsArray();
            foreach (var entry in old.ToList())
                if (J.Long(entry["id"]) == specId) old.Remove(entry);
        }
        spec.Data["projectId"] = J.Long(project.Data["id"]);
        project.Data["specs"].AsArray().Add(new JsonObject { ["id"] = specId, ["name"] = J.Str(spec.Data["name"]) });
    }

    static Spec CopySpec(Store s, Session session, Spec source, long projectId, bool master)
    {
        var copy = NewSpec(s, session, J.Str(source.Data["name"]), projectId, master);
        foreach (var d in source.Data["drawings"].AsArray())
            copy.Data["drawings"].AsArray().Add(CopyDrawing(s, d.AsObject()));
        if (source.Config != null)
        {
            copy.Config = source.Config.DeepClone().AsObject();
            string id = J.Long(copy.Data["id"]).ToString();
            copy.Config["referenceId"] = id;
            if (copy.Config["config"] is JsonObject model) model["specId"] = id;
        }
        return copy;
    }

    static IResult SearchProjects(HttpContext ctx, Store s, string body, bool master)
    {
        var q = Queries.ReadSearch(body);
        var office = s.OfficeOf(ServerApp.SessionOf(ctx));
        var (page, count) = Queries.Run(s.Projects.Values.Where(p => p.Master == master && p.OfficeId == office)
            .OrderByDescending(p => J.Long(p.Data["id"])).Select(p => p.Data), q);
        var answer = new JsonObject { ["projects"] = J.Array(page) };
        Queries.AddPaging(answer, q, page.Count, count);
        return J.Ok(ctx, J.Wrap("project", answer));
    }

    /// <summary>A new project (or master) from RequestQueries.ProjectInfo / MastersInfo, with one blank spec of its name.</summary>
    static IResult CreateProject(HttpContext ctx, Store s, string body, bool master)
    {
        var session = ServerApp.SessionOf(ctx);
        var info = J.Parse(body) as JsonObject;
        if (info == null || string.IsNullOrWhiteSpace(J.Str(info["name"]))) return J.Error(ctx, 400, "a project needs a name");
        long id = s.NextId();
        long officeId = s.OfficeOf(session);
        var collaborators = new JsonArray();
        foreach (var c in info["collaborators"]?.AsArray() ?? new JsonArray())
            collaborators.Add(new JsonObject { ["email"] = J.Str(c["email"]), ["id"] = s.NextId(), ["projectId"] = id, ["specPermission"] = J.Str(c["specPermission"]) });
        var project = new Project
        {
            OfficeId = officeId,
            Master = master,
            Data = new JsonObject
            {
                ["id"] = id,
                ["name"] = J.Str(info["name"]),
                ["address"] = J.Str(info["address"]) ?? "",
                ["area"] = J.Long(info["area"]),
                ["bidDate"] = J.Str(info["bidDate"]) ?? "",
                ["isMaster"] = master,
                ["isCollaborated"] = collaborators.Count > 0,
                ["permission"] = "owner",
                ["specPermission"] = "owner",
                ["quotePermission"] = "owner",
                ["specs"] = new JsonArray(),
                ["location"] = info["location"]?.DeepClone(),
                ["building"] = info["building"]?.DeepClone(),
                ["phase"] = new JsonObject
                {
                    ["createdByOffice"] = officeId,
                    ["createdDate"] = J.Now(),
                    ["isDefault"] = true,
                    ["name"] = "design",
                    ["officeId"] = officeId,
                    ["parent"] = "",
                    ["projectId"] = id,
                    ["title"] = "Design",
                },
                ["collaborators"] = collaborators,
                ["createdBy"] = s.Creator(session.UserId),
                ["createdDate"] = J.Now(),
            },
        };
        Touch(s, project, session);
        s.Projects[id] = project;
        LinkSpec(s, project, NewSpec(s, session, J.Str(info["name"]), id, master));
        return J.Ok(ctx, J.Wrap("project", J.Wrap("project", new JsonArray(project.Data.DeepClone()))), 201);
    }

    static IResult GetProject(HttpContext ctx, Store s, long id, bool master)
    {
        var project = FindProject(s, ServerApp.SessionOf(ctx), id, master);
        if (project == null) return J.Error(ctx, 404, "no such project");
        return J.Ok(ctx, J.Wrap("project", J.Wrap("project", new JsonArray(project.Data.DeepClone()))));
    }

    static IResult EditProject(HttpContext ctx, Store s, long id, bool master, string body)
    {
        var session = ServerApp.SessionOf(ctx);
        var project = FindProject(s, session, id, master);
        if (project == null) return J.Error(ctx, 404, "no such project");
        if (J.Parse(body) is not JsonObject edit) return J.Error(ctx, 400, "expected a project");
        foreach (var field in ProjectFields)
            if (edit.ContainsKey(field)) project.Data[field] = edit[field]?.DeepClone();
        project.Data["isCollaborated"] = project.Data["collaborators"] is JsonArray { Count: > 0 };
        Touch(s, project, session);
        return J.Ok(ctx, J.Wrap("project", J.Wrap("project", new JsonArray(project.Data.DeepClone()))));
    }

    static IResult DeleteProject(HttpContext ctx, Store s, long id, bool master)
    {
        var project = FindProject(s, ServerApp.SessionOf(ctx), id, master);
        if (project == null) return J.Error(ctx, 404, "no such project");
        foreach (var entry in project.Data["specs"].AsArray().ToList())
            RemoveSpec(s, J.Long(entry["id"]));
        s.Projects.Remove(id);
        return J.Success(ctx, "project", true);
    }

    static JsonObject ProjectConfig(Project project)
    {
        if (project.Config != null) return project.Config.DeepClone().AsObject();
        return new JsonObject
        {
            ["config"] = new JsonArray(),
            ["createdBy"] = J.Long(project.Data["createdBy"]?["user"]?["id"]).ToString(),
            ["createdDate"] = J.Str(project.Data["createdDate"]),
            ["modifiedDate"] = J.Str(project.Data["modifiedDate"]),
            ["referenceId"] = J.Long(project.Data["id"]).ToString(),
        };
    }
}
