// Stand-in for the remote REST server: specs, master specs, their drawings, scene configs and print jobs.
using System.Text;
using System.Text.Json.Nodes;

namespace StandinServer;

public static partial class Routes
{
    /// <summary>payload.spec.{printType key} for each print route.</summary>
    static readonly Dictionary<string, string> PrintKeys = new()
    {
        ["product-brochure-dorratec"] = "productBrochureDorratec",
        ["spec-booklet"] = "specBooklet",
        ["submittal"] = "submittal",
        ["schedule"] = "schedule",
        ["long-spec"] = "longSpec",
        ["short-spec"] = "shortSpec",
        ["manufacturer-specsheet"] = "manufacturerSpecSheet",
        ["revit"] = "revit",
        ["csi"] = "csi",
    };

    public static void MapSpecs(RouteGroupBuilder anyToken, RouteGroupBuilder userToken, Store s)
    {
        // ---- specs ----
        anyToken.MapPost("/search/specs", async (HttpContext ctx) =>
        {
            var q = Queries.ReadSearch(await J.Body(ctx.Request));
            var office = s.OfficeOf(ServerApp.SessionOf(ctx));
            var (page, count) = Queries.Run(s.Specs.Values.Where(x => !x.Master && x.OfficeId == office)
                .OrderByDescending(x => J.Long(x.Data["id"])).Select(x => x.Data), q);
            var answer = new JsonObject { ["specs"] = J.Array(page) };
            Queries.AddPaging(answer, q, page.Count, count);
            return J.Ok(ctx, J.Wrap("spec", answer));
        });

        userToken.MapPost("/spec", async (HttpContext ctx) =>
        {
            var session = ServerApp.SessionOf(ctx);
            string name = J.Str(J.Find(J.Parse(await J.Body(ctx.Request)), "name"));
            if (string.IsNullOrWhiteSpace(name)) return J.Error(ctx, 400, "a spec needs a name");
            var spec = NewSpec(s, session, name, 0, master: false);
            return J.Ok(ctx, J.Wrap("spec", J.Wrap("spec", new JsonArray(spec.Data.DeepClone()))), 201);
        });

        anyToken.MapGet("/spec/{id:long}", (HttpContext ctx, long id) => GetSpec(ctx, s, id, false));
        anyToken.MapGet("/master-spec/{id:long}", (HttpContext ctx, long id) => GetSpec(ctx, s, id, true));
        // The pipeline's SpecRequest path.
        anyToken.MapGet("/spec2/v2/spec/{id:long}", (HttpContext ctx, long id) => GetSpec(ctx, s, id, false));

        userToken.MapPatch("/spec/{id:long}", async (HttpContext ctx, long id) => await RenameSpec(ctx, s, id, false));
        userToken.MapPatch("/master-spec/{id:long}", async (HttpContext ctx, long id) => await RenameSpec(ctx, s, id, true));

        // The pipeline's SpecRequest.UpdateMeta: {"dorratecMeta":{…}} kept on the spec.
        userToken.MapPatch("/spec2/v2/spec/{id:long}", async (HttpContext ctx, long id) =>
        {
            var spec = FindSpec(s, ServerApp.SessionOf(ctx), id, false);
            if (spec == null) return J.Error(ctx, 404, "no such spec");
            if (J.Parse(await J.Body(ctx.Request)) is not JsonObject body) return J.Error(ctx, 400, "expected an object");
            foreach (var p in body) spec.Data[p.Key] = p.Value?.DeepClone();
            Touch(s, spec, ServerApp.SessionOf(ctx));
            return J.Ok(ctx, J.Wrap("spec", J.Wrap("spec", new JsonArray(spec.Data.DeepClone()))));
        });

        userToken.MapDelete("/spec/{id:long}", (HttpContext ctx, long id) => DeleteSpec(ctx, s, id, false));
        userToken.MapDelete("/master-spec/{id:long}", (HttpContext ctx, long id) => DeleteSpec(ctx, s, id, true));

        // Body: RequestQueries.MastersSpecProjectData(specName, mastersId).
        userToken.MapPost("/master-spec", async (HttpContext ctx) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var body = J.Parse(await J.Body(ctx.Request));
            string name = J.Str(body?["name"]);
            long masterId = J.Long(body?["projectId"]);
            var master = FindProject(s, session, masterId, true);
            if (master == null) return J.Error(ctx, 404, "no such master project");
            if (string.IsNullOrWhiteSpace(name)) return J.Error(ctx, 400, "a spec needs a name");
            var spec = NewSpec(s, session, name, masterId, master: true);
            LinkSpec(s, master, spec);
            return J.Ok(ctx, J.Wrap("spec", J.Wrap("spec", new JsonArray(spec.Data.DeepClone()))), 201);
        });

        // Copies the drawings a CopyMastersDrawingsToProjectQuery names ({"specs":[{"id","drawings":[{"id"}]}]})
        // from master specs into one new spec of the project.
        userToken.MapPost("/master-spec/project/{projectId:long}", async (HttpContext ctx, long projectId) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var project = FindProject(s, session, projectId, false);
            if (project == null) return J.Error(ctx, 404, "no such project");
            var body = J.Parse(await J.Body(ctx.Request));
            if (J.Find(body, "specs") is not JsonArray wanted || wanted.Count == 0)
                return J.Error(ctx, 400, "name the master specs and drawings to copy");
            Spec target = null;
            foreach (var w in wanted)
            {
                var source = FindSpec(s, session, J.Long(w["id"]), true);
                if (source == null) return J.Error(ctx, 404, "no such master spec");
                target ??= NewSpec(s, session, J.Str(source.Data["name"]), projectId, master: false);
                var ids = (w["drawings"] as JsonArray)?.Select(d => J.Long(d["id"]).ToString()).ToHashSet();
                foreach (var d in source.Data["drawings"].AsArray())
                    if (ids == null || ids.Count == 0 || ids.Contains(J.Str(d["id"])))
                        target.Data["drawings"].AsArray().Add(CopyDrawing(s, d.AsObject()));
            }
            LinkSpec(s, project, target);
            return J.Ok(ctx, J.Wrap("spec", J.Wrap("spec", new JsonArray(target.Data.DeepClone()))), 201);
        });

        // ---- scene config ----
        anyToken.MapGet("/spec/{id:long}/dorratecConfig", (HttpContext ctx, long id) =>
        {
            var spec = FindSpec(s, ServerApp.SessionOf(ctx), id, null);
            if (spec == null) return J.Error(ctx, 404, "no such spec");
            return J.Ok(ctx, J.Wrap("spec", J.Wrap("dorratecConfig", SpecConfig(spec))));
        });

        // Body: {"config": SpecSceneModel}, kept as sent.
        userToken.MapPatch("/spec/{id:long}/dorratecConfig", async (HttpContext ctx, long id) =>
        {
            var spec = FindSpec(s, ServerApp.SessionOf(ctx), id, null);
            if (spec == null) return J.Error(ctx, 404, "no such spec");
            var body = J.Parse(await J.Body(ctx.Request));
            if (body?["config"] is not JsonObject config) return J.Error(ctx, 400, "expected {\"config\":{…}}");
            var record = SpecConfig(spec);
            record["config"] = config.DeepClone();
            record["modifiedDate"] = J.Now();
            spec.Config = record;
            return J.Ok(ctx, J.Wrap("spec", J.Wrap("dorratecConfig", record.DeepClone())));
        });

        // ---- drawings ----
        userToken.MapPost("/spec/{id:long}/drawing", (HttpContext ctx, long id) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var spec = FindSpec(s, session, id, null);
            if (spec == null) return J.Error(ctx, 404, "no such spec");
            var drawings = spec.Data["drawings"].AsArray();
            var creator = s.Creator(session.UserId);
            var drawing = new JsonObject
            {
                ["id"] = ((int)s.NextId()).ToString(),
                ["name"] = $"Drawing {drawings.Count + 1}",
                ["description"] = "",
                ["note"] = "",
                ["useAccessibilityStandard"] = false,
                ["createdBy"] = creator.DeepClone(),
                ["doneBy"] = creator.DeepClone(),
                ["modifiedBy"] = creator.DeepClone(),
                ["createdDate"] = J.Now(),
                ["modifiedDate"] = J.Now(),
                ["mySqlId"] = "",
                ["products"] = new JsonArray(),
            };
            drawing["mySqlId"] = J.Str(drawing["id"]);
            drawings.Add(drawing);
            Touch(s, spec, session);
            return J.Ok(ctx, J.Wrap("spec", J.Wrap("drawing", new JsonArray(drawing.DeepClone()))), 201);
        });

        anyToken.MapGet("/spec/{id:long}/drawing/{drawingId}", (HttpContext ctx, long id, string drawingId) =>
        {
            var drawing = FindDrawing(s, ServerApp.SessionOf(ctx), id, drawingId, out _);
            if (drawing == null) return J.Error(ctx, 404, "no such drawing");
            return J.Ok(ctx, J.Wrap("spec", J.Wrap("drawing", new JsonArray(drawing.DeepClone()))));
        });

        // Body: DrawingPatchResult {id, name, createdBy, doneBy, modifiedDate, products, useAccessibilityStandard}.
        userToken.MapPatch("/spec/{id:long}/drawing/{drawingId}", async (HttpContext ctx, long id, string drawingId) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var drawing = FindDrawing(s, session, id, drawingId, out var spec);
            if (drawing == null) return J.Error(ctx, 404, "no such drawing");
            if (J.Parse(await J.Body(ctx.Request)) is not JsonObject body) return J.Error(ctx, 400, "expected a drawing");
            foreach (var field in new[] { "name", "description", "note", "doneBy", "products", "useAccessibilityStandard" })
                if (body.ContainsKey(field)) drawing[field] = body[field]?.DeepClone();
            drawing["modifiedDate"] = J.Str(body["modifiedDate"]) is { Length: > 0 } date ? date : J.Now();
            drawing["modifiedBy"] = s.Creator(session.UserId);
            Touch(s, spec, session);
            return J.Ok(ctx, J.Wrap("spec", new JsonObject { ["drawing"] = new JsonArray(drawing.DeepClone()), ["message"] = "drawing updated" }));
        });

        userToken.MapDelete("/spec/{id:long}/drawing/{drawingId}", (HttpContext ctx, long id, string drawingId) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var drawing = FindDrawing(s, session, id, drawingId, out var spec);
            if (drawing == null) return J.Error(ctx, 404, "no such drawing");
            spec.Data["drawings"].AsArray().Remove(drawing);
            Touch(s, spec, session);
            return J.Success(ctx, "spec", true);
        });

        // Body: RequestQueries.ValidateDrawingQuery / ValidateDrawingForFailedRulesQuery.
        anyToken.MapPost("/spec/{id:long}/drawing/validate", async (HttpContext ctx, long id) =>
        {
            if (FindSpec(s, ServerApp.SessionOf(ctx), id, null) == null) return J.Error(ctx, 404, "no such spec");
            var v = Queries.ReadValidate(J.Parse(await J.Body(ctx.Request)));
            return J.Ok(ctx, J.Wrap("spec", Validation.Validate(s, v)));
        });

        // The pipeline's DrawingRequest: validation of a stored drawing.
        anyToken.MapGet("/spec/{id:long}/drawing/{drawingId}/validate", (HttpContext ctx, long id, string drawingId) =>
        {
            var drawing = FindDrawing(s, ServerApp.SessionOf(ctx), id, drawingId, out _);
            if (drawing == null) return J.Error(ctx, 404, "no such drawing");
            var v = new ValidateQuery(drawing["products"] as JsonArray ?? new JsonArray(), J.Bool(drawing["useAccessibilityStandard"]), 0, false, false);
            return J.Ok(ctx, J.Wrap("spec", Validation.Validate(s, v)));
        });

        // ---- print ----
        userToken.MapPost("/spec/{id:long}/print/{type}", (HttpContext ctx, long id, string type) =>
        {
            var session = ServerApp.SessionOf(ctx);
            var spec = FindSpec(s, session, id, null);
            if (spec == null) return J.Error(ctx, 404, "no such spec");
            if (!PrintKeys.TryGetValue(type, out var key)) return J.Error(ctx, 404, "unknown print type");
            var job = NewPrintJob(s, spec, type);
            return J.Ok(ctx, J.Wrap("spec", J.Wrap(key, new JsonArray(job.Data.DeepClone()))), 201);
        });

        // Pending at the first look, complete from the second on, when its file is made.
        anyToken.MapGet("/print/job/{jobId}", (HttpContext ctx, string jobId) =>
        {
            if (!s.PrintJobs.TryGetValue(jobId, out var job)) return J.Error(ctx, 404, "no such print job");
            job.Reads++;
            if (job.Reads > 1 && J.Str(job.Data["status"]) == "pending")
            {
                var file = s.AddFile("text/plain", J.Str(job.Data["filename"]), Encoding.UTF8.GetBytes(job.Contents), ServerApp.SessionOf(ctx).UserId);
                job.Data["fileId"] = file.Id;
                job.Data["status"] = "complete";
            }
            return J.Ok(ctx, J.Wrap("print", J.Wrap("printJob", new JsonArray(job.Data.DeepClone()))));
        });
    }

    static Spec NewSpec(Store s, Session session, string name, long projectId, bool master)
    {
        long id = s.NextId();
        var spec = new Spec
        {
            OfficeId = s.OfficeOf(session),
            Master = master,
            CreatedBy = session.UserId,
            Data = new JsonObject
            {
                ["id"] = id,
                ["name"] = name,
                ["projectId"] = projectId,
                ["area"] = "",
                ["bidDate"] = "",
                ["internalNo"] = "",
                ["mySqlId"] = id.ToString(),
                ["tags"] = new JsonArray(),
                ["collaborators"] = new JsonArray(),
                ["specForecasts"] = new JsonArray(),
                ["modifiedBy"] = s.Creator(session.UserId),
                ["modifiedDate"] = J.Now(),
                ["drawings"] = new JsonArray(),
            },
        };
        s.Specs[id] = spec;
        return spec;
    }

    static void Touch(Store s, Spec spec, Session session)
    {
        spec.Data["modifiedDate"] = J.Now();
        if (session.IsUser) spec.Data["modifiedBy"] = s.Creator(session.UserId);
    }

    /// <summary>A spec visible to the session: of the user's office, or any for the app's token. master null: either kind.</summary>
    static Spec FindSpec(Store s, Session session, long id, bool? master)
    {
        if (!s.Specs.TryGetValue(id, out var spec)) return null;
        if (master != null && spec.Master != master) return null;
        if (session.IsUser && spec.OfficeId != s.OfficeOf(session)) return null;
        return spec;
    }

    static IResult GetSpec(HttpContext ctx, Store s, long id, bool master)
    {
        var spec = FindSpec(s, ServerApp.SessionOf(ctx), id, master);
        if (spec == null) return J.Error(ctx, 404, "no such spec");
        return J.Ok(ctx, J.Wrap("spec", J.Wrap("spec", new JsonArray(spec.Data.DeepClone()))));
    }

    static async Task<IResult> RenameSpec(HttpContext ctx, Store s, long id, bool master)
    {
        var session = ServerApp.SessionOf(ctx);
        var spec = FindSpec(s, session, id, master);
        if (spec == null) return J.Error(ctx, 404, "no such spec");
        string name = J.Str(J.Find(J.Parse(await J.Body(ctx.Request)), "name"));
        if (string.IsNullOrWhiteSpace(name)) return J.Error(ctx, 400, "a spec needs a name");
        spec.Data["name"] = name;
        Touch(s, spec, session);
        // The project's list of {id, name} follows.
        if (s.Projects.TryGetValue(J.Long(spec.Data["projectId"]), out var project))
            foreach (var entry in project.Data["specs"].AsArray())
                if (J.Long(entry["id"]) == id) entry["name"] = name;
        return J.Ok(ctx, J.Wrap("spec", J.Wrap("spec", new JsonArray(spec.Data.DeepClone()))));
    }

    static IResult DeleteSpec(HttpContext ctx, Store s, long id, bool master)
    {
        var spec = FindSpec(s, ServerApp.SessionOf(ctx), id, master);
        if (spec == null) return J.Error(ctx, 404, "no such spec");
        RemoveSpec(s, id);
        return J.Success(ctx, "spec", true);
    }

    static void RemoveSpec(Store s, long id)
    {
        if (!s.Specs.Remove(id, out var spec)) return;
        if (s.Projects.TryGetValue(J.Long(spec.Data["projectId"]), out var project))
        {
            var list = project.Data["specs"].AsArray();
            foreach (var entry in list.ToList())
                if (J.Long(entry["id"]) == id) list.Remove(entry);
        }
    }

    static JsonObject FindDrawing(Store s, Session session, long specId, string drawingId, out Spec spec)
    {
        spec = FindSpec(s, session, specId, null);
        if (spec == null) return null;
        foreach (var d in spec.Data["drawings"].AsArray())
            if (J.Str(d["id"]) == drawingId) return d.AsObject();
        return null;
    }

    static JsonObject CopyDrawing(Store s, JsonObject drawing)
    {
        var copy = drawing.DeepClone().AsObject();
        copy["id"] = ((int)s.NextId()).ToString();
        copy["mySqlId"] = J.Str(copy["id"]);
        return copy;
    }

    /// <summary>
    /// The stored dorratecConfig record, or a new spec's: a 4 m by 3 m room, 2.75 m high, with its
    /// default light and no room id issued yet (the application then gives the spec its own rooms).
    /// </summary>
    static JsonObject SpecConfig(Spec spec)
    {
        if (spec.Config != null) return spec.Config.DeepClone().AsObject();
        string id = J.Long(spec.Data["id"]).ToString();
        JsonObject Room()
        {
            var walls = new JsonArray();
            foreach (var (x, z) in new[] { (-2.0, -1.5), (-2.0, 1.5), (2.0, 1.5), (2.0, -1.5) })
                walls.Add(new JsonObject
                {
                    ["wallPoints"] = new JsonObject { ["x"] = x, ["y"] = 0.0, ["z"] = z },
                    ["division"] = new JsonArray(), ["divisionColor"] = new JsonArray(), ["divisionMatIds"] = new JsonArray(),
                    ["trimTop"] = false, ["trimBottom"] = false, ["wallDecorTypes"] = new JsonArray(), ["wallDecorLocalPos"] = new JsonArray(),
                });
            return new JsonObject
            {
                ["roomName"] = "Rectangular Room",
                ["wallProperties"] = walls,
                ["roomId"] = "",
                ["ceilingMat"] = new JsonObject { ["r"] = 1.0, ["g"] = 1.0, ["b"] = 1.0, ["a"] = 1.0 },
                ["ceilingMatId"] = -1,
                ["floorMatId"] = 0,
                ["wallThickness"] = 0.15,
                ["ceilingHeight"] = 2.75,
                ["snappingValue"] = 0.1,
                ["lights"] = new JsonArray(new JsonObject { ["isDefaultLight"] = true }),
            };
        }
        return new JsonObject
        {
            ["config"] = new JsonObject
            {
                ["specId"] = id,
                ["roomTemplate"] = new JsonObject
                {
                    ["roomTitle"] = "Rectangular Room",
                    ["currentRoomId"] = "",
                    ["roomDefinition"] = new JsonArray(Room()),
                    ["lastRoomId"] = 0,
                    ["roomSurfacesMaterials"] = new JsonArray(),
                },
                ["currentRoomDefinition"] = Room(),
                ["drawingsInstances"] = new JsonArray(),
                ["screenShots"] = new JsonArray(),
                ["modifiedDate"] = "",
                ["modifiedBy"] = 0,
            },
            ["createdBy"] = spec.CreatedBy.ToString(),
            ["createdDate"] = spec.Created,
            ["modifiedDate"] = spec.Created,
            ["referenceId"] = id,
        };
    }

    /// <summary>A print job of a spec; its file, made on completion, names the spec and lists its products.</summary>
    static PrintJob NewPrintJob(Store s, Spec spec, string type)
    {
        var text = new StringBuilder();
        text.AppendLine($"{type} for spec \"{J.Str(spec.Data["name"])}\" ({J.Long(spec.Data["id"])})");
        int count = 0;
        foreach (var drawing in spec.Data["drawings"].AsArray())
        {
            text.AppendLine($"Drawing {J.Str(drawing["name"])}:");
            foreach (var p in drawing["products"]?.AsArray() ?? new JsonArray())
            {
                text.AppendLine($"  {J.Str(p["productNumber"])}  {J.Str(p["name"])}  ({J.Str(p["brand"])})");
                count++;
            }
        }
        text.AppendLine($"{count} products");
        string id = s.NextId().ToString();
        var job = new PrintJob
        {
            Contents = text.ToString(),
            Data = new JsonObject
            {
                ["id"] = id,
                ["status"] = "pending",
                ["type"] = type,
                ["referenceType"] = "spec",
                ["referenceId"] = J.Long(spec.Data["id"]),
                ["createdDate"] = J.Now(),
                ["numPages"] = Math.Max(1, count),
                ["fileId"] = "",
                ["filename"] = $"{type} {J.Str(spec.Data["name"])}.txt",
            },
        };
        s.PrintJobs[id] = job;
        return job;
    }
}
