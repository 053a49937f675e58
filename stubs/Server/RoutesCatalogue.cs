// Stand-in for the remote REST server: categories, products, series, searches, match product, drafts and materials.
using System.Text.Json.Nodes;

namespace StandinServer;

public static partial class Routes
{
    public static void MapCatalogue(RouteGroupBuilder anyToken, Store s)
    {
        anyToken.MapGet("/product-categories", (HttpContext ctx) =>
            J.Ok(ctx, J.Wrap("product", J.Wrap("productCategories", s.Categories.DeepClone()))));

        anyToken.MapGet("/attribute-option-order/{categoryId:long}/specProductFilters", (HttpContext ctx, long categoryId) =>
            J.Ok(ctx, J.Wrap("product", J.Wrap("attributes", s.CategoryFilters[categoryId.ToString()]?.DeepClone() ?? new JsonArray()))));

        anyToken.MapGet("/product/{id:long}", (HttpContext ctx, long id) =>
        {
            var product = s.FindProduct(id);
            if (product == null) return J.Error(ctx, 404, "no such product");
            return J.Ok(ctx, J.Wrap("product", J.Wrap("product", new JsonArray(product.DeepClone()))));
        });

        anyToken.MapGet("/series/{id:long}", (HttpContext ctx, long id) =>
        {
            var series = s.FindSeries(id);
            if (series == null || !Queries.DraftAllowed(ctx, series)) return J.Error(ctx, 404, "no such series");
            return J.Ok(ctx, J.Wrap("product", J.Wrap("series", new JsonArray(series.DeepClone()))));
        });

        anyToken.MapPost("/search/products", async (HttpContext ctx) =>
        {
            var q = Queries.ReadSearch(await J.Body(ctx.Request));
            var (page, count) = Queries.Run(s.Products.Where(p => Queries.DraftAllowed(ctx, p)), q);
            var answer = new JsonObject { ["product"] = J.Array(page) };
            Queries.AddPaging(answer, q, page.Count, count);
            return J.Ok(ctx, J.Wrap("product", answer));
        });

        anyToken.MapPost("/search/seriess", async (HttpContext ctx) =>
        {
            var q = Queries.ReadSearch(await J.Body(ctx.Request));
            var (page, count) = Queries.Run(s.Series.Where(x => Queries.DraftAllowed(ctx, x)), q);
            var answer = new JsonObject { ["series"] = J.Array(page) };
            Queries.AddPaging(answer, q, page.Count, count);
            return J.Ok(ctx, J.Wrap("product", answer));
        });

        anyToken.MapPost("/matchproduct/{seriesId:long}", async (HttpContext ctx, long seriesId) =>
        {
            var series = s.FindSeries(seriesId);
            if (series == null) return J.Error(ctx, 404, "no such series");
            var body = J.Parse(await J.Body(ctx.Request));
            bool create = ctx.Request.Query["create"].ToString() == "true";
            return J.Ok(ctx, J.Wrap("product", MatchProduct(s, series, body?["attributes"] as JsonArray ?? new JsonArray(), create)));
        });

        // ---- materials ----
        anyToken.MapGet("/unity/material", (HttpContext ctx) =>
            J.Ok(ctx, J.Wrap("product", J.Wrap("assetBundle", s.MaterialBundles.DeepClone()))));

        // The pipeline's SetMaterialAssetBundle: the platform's materials bundle becomes fileId.
        anyToken.MapPatch("/unity/material/{platform}/{fileId}", (HttpContext ctx, string platform, string fileId) =>
        {
            var entry = s.MaterialBundles.FirstOrDefault(m => J.Str(m["platform"]) == platform)?.AsObject();
            if (entry == null)
            {
                entry = new JsonObject { ["id"] = s.NextId(), ["platform"] = platform };
                s.MaterialBundles.Add(entry);
            }
            entry["fileId"] = fileId;
            entry["modifiedDate"] = J.Now();
            var session = ServerApp.SessionOf(ctx);
            entry["modifiedBy"] = session.IsUser ? s.Creator(session.UserId) : null;
            return J.Ok(ctx, J.Wrap("product", J.Wrap("assetBundle", new JsonArray(entry.DeepClone()))));
        });

        // ---- PIM: series drafts ----
        anyToken.MapGet("/series/draft/{id:long}", (HttpContext ctx, long id) =>
        {
            var draft = s.FindSeries(id);
            if (draft == null || !J.Bool(draft["draft"])) return J.Error(ctx, 404, "no such series draft");
            return J.Ok(ctx, J.Wrap("pim", DraftPayload(s, draft)));
        });

        // The draft's data goes onto its published series (and its products onto theirs); the draft is gone after.
        anyToken.MapPost("/series/draft/{id:long}/publish", (HttpContext ctx, long id) =>
        {
            var draft = s.FindSeries(id);
            if (draft == null || !J.Bool(draft["draft"])) return J.Error(ctx, 404, "no such series draft");
            var parent = s.FindSeries(J.Long(draft["draftParentId"]));
            if (parent == null)
            {
                draft["draft"] = false;
                draft["draftParentId"] = null;
                return J.Ok(ctx, J.Wrap("pim", DraftPayload(s, draft)));
            }
            long parentId = J.Long(parent["id"]);
            CopyOver(draft, parent);
            parent["draftId"] = null;
            foreach (var p in s.Products.Where(p => J.Long(p["series"]) == id).ToList())
            {
                var original = s.FindProduct(J.Long(p["draftParentId"]));
                if (original != null)
                {
                    CopyOver(p, original);
                    s.Products.Remove(p);
                }
                else
                {
                    p["draft"] = false;
                    p["draftParentId"] = 0;
                    p["series"] = parentId;
                }
            }
            s.Series.Remove(draft);
            return J.Ok(ctx, J.Wrap("pim", DraftPayload(s, parent)));
        });

        // The pipeline's CreateSeriesDraft: body a SeriesResult (draftParentId = the published series).
        anyToken.MapPost("/series/draft", async (HttpContext ctx) =>
        {
            if (J.Parse(await J.Body(ctx.Request)) is not JsonObject body) return J.Error(ctx, 400, "expected a series");
            long parentId = J.Long(body["draftParentId"], J.Long(body["id"]));
            var parent = s.FindSeries(parentId);
            if (parent == null) return J.Error(ctx, 404, "no such series");
            var draft = body.DeepClone().AsObject();
            long id = s.NextId();
            draft["id"] = id;
            draft["draft"] = true;
            draft["draftParentId"] = parentId;
            draft["draftId"] = null;
            parent["draftId"] = id;
            s.Series.Add(draft);
            if (ctx.Request.Query["cascade"].ToString() == "true")
                foreach (var p in s.Products.Where(p => J.Long(p["series"]) == parentId && !J.Bool(p["draft"])).ToList())
                {
                    var copy = p.DeepClone().AsObject();
                    copy["draftParentId"] = J.Long(p["id"]);
                    copy["id"] = s.NextId();
                    copy["draft"] = true;
                    copy["series"] = id;
                    s.Products.Add(copy);
                }
            return J.Ok(ctx, J.Wrap("pim", DraftPayload(s, draft)), 201);
        });

        anyToken.MapDelete("/series/draft/{id:long}", (HttpContext ctx, long id) =>
        {
            var draft = s.FindSeries(id);
            if (draft == null || !J.Bool(draft["draft"])) return J.Error(ctx, 404, "no such series draft");
            s.Series.Remove(draft);
            s.Products.RemoveAll(p => J.Long(p["series"]) == id);
            var parent = s.FindSeries(J.Long(draft["draftParentId"]));
            if (parent != null) parent["draftId"] = null;
            return J.Success(ctx, "pim", true);
        });

        // The pipeline's UpdateFileUnity: body a SeriesPatchQuery {file, name, brand, category, description, testStatus, attributes, price}.
        anyToken.MapPatch("/series/draft/{id:long}", async (HttpContext ctx, long id) =>
        {
            var draft = s.FindSeries(id);
            if (draft == null || !J.Bool(draft["draft"])) return J.Error(ctx, 404, "no such series draft");
            if (J.Parse(await J.Body(ctx.Request)) is not JsonObject body) return J.Error(ctx, 400, "expected a series patch");
            CopyOver(body, draft);
            return J.Ok(ctx, J.Wrap("product", J.Wrap("series", new JsonArray(draft.DeepClone()))));
        });

        // The pipeline's SetSeriesTestStatus on the PIM host: body the whole SeriesResult.
        anyToken.MapPatch("/series/{id:long}", async (HttpContext ctx, long id) =>
        {
            var series = s.FindSeries(id);
            if (series == null) return J.Error(ctx, 404, "no such series");
            if (J.Parse(await J.Body(ctx.Request)) is not JsonObject body) return J.Error(ctx, 400, "expected a series");
            CopyOver(body, series);
            return J.Ok(ctx, J.Wrap("pim", new JsonObject { ["series"] = new JsonArray(series.DeepClone()), ["product"] = new JsonArray() }));
        });

        // The pipeline's UpdateFileUnityMountingOffsets: {"unity":{"mountingOffsets":{…}}}.
        anyToken.MapPatch("/product/{id:long}/unity", async (HttpContext ctx, long id) =>
        {
            var product = s.FindProduct(id);
            if (product == null) return J.Error(ctx, 404, "no such product");
            if (J.Parse(await J.Body(ctx.Request))?["unity"] is not JsonObject unity) return J.Error(ctx, 400, "expected {\"unity\":{…}}");
            product["file"] ??= new JsonObject();
            product["file"]["unity"] ??= new JsonObject();
            foreach (var (key, value) in unity) product["file"]["unity"][key] = value?.DeepClone();
            return J.Ok(ctx, J.Wrap("product", J.Wrap("product", new JsonArray(product.DeepClone()))));
        });
    }

    /// <summary>Copies every member but the identity ones (id, draft, draftParentId, draftId, series) over the target.</summary>
    static void CopyOver(JsonObject from, JsonObject to)
    {
        foreach (var (key, value) in from)
            if (key is not ("id" or "draft" or "draftParentId" or "draftId" or "series") && value != null)
                to[key] = value.DeepClone();
    }

    static JsonObject DraftPayload(Store s, JsonObject series)
    {
        long id = J.Long(series["id"]);
        return new JsonObject
        {
            ["series"] = new JsonArray(series.DeepClone()),
            ["product"] = J.Array(s.Products.Where(p => J.Long(p["series"]) == id)),
        };
    }

    /// <summary>
    /// The series' products whose option attributes take one of the selected options (entries with
    /// isOption and values), and for each option attribute the options still reachable given the
    /// other selections. With create, a full selection (one option per option attribute) that no
    /// product has yet becomes a new product of the series.
    /// </summary>
    static JsonObject MatchProduct(Store s, JsonObject series, JsonArray selection, bool create)
    {
        long seriesId = J.Long(series["id"]);
        var products = s.Products.Where(p => J.Long(p["series"]) == seriesId).ToList();
        var constraints = selection.OfType<JsonObject>()
            .Where(a => J.Bool(a["isOption"]) && a["values"] is JsonArray { Count: > 0 })
            .ToList();

        bool Fits(JsonObject product, JsonObject constraint)
        {
            var attr = ProductAttribute(product, constraint);
            if (attr == null) return false;
            foreach (var v in constraint["values"].AsArray())
                if (Queries.Same(attr["optionId"], v?["optionId"] ?? v?["id"]) || Queries.Same(attr["value"], v?["value"]))
                    return true;
            return false;
        }

        var matching = products.Where(p => constraints.All(c => Fits(p, c))).ToList();

        if (matching.Count == 0 && create && constraints.Count > 0 && constraints.All(c => c["values"].AsArray().Count == 1)
            && series["attributes"] is JsonObject seriesAttributes
            && seriesAttributes.Count(a => J.Bool(a.Value?["isOption"])) == constraints.Count)
        {
            var template = products.FirstOrDefault() ?? series;
            var product = template.DeepClone().AsObject();
            var attributes = product["attributes"] as JsonObject ?? new JsonObject();
            var suffix = new List<string>();
            foreach (var c in constraints)
            {
                var option = c["values"][0];
                string key = J.Str(c["key"]);
                attributes[key] = new JsonObject
                {
                    ["id"] = J.Long(c["id"]),
                    ["key"] = key,
                    ["attributeKey"] = key,
                    ["name"] = J.Str(c["name"]),
                    ["description"] = J.Str(option["description"]) ?? J.Str(option["value"]),
                    ["value"] = J.Str(option["value"]),
                    ["optionId"] = J.Long(option["optionId"], J.Long(option["id"])),
                    ["valueType"] = "option",
                };
                suffix.Add(J.Str(option["value"]));
            }
            product["attributes"] = attributes;
            product["id"] = s.NextId();
            product["series"] = seriesId;
            product["productNumber"] = $"{J.Str(series["productNumber"])}-{string.Join("-", suffix).ToUpperInvariant()}";
            product["name"] = $"{J.Str(series["name"])} {string.Join(" ", suffix)}";
            product["draft"] = J.Bool(series["draft"]);
            s.Products.Add(product);
            products.Add(product);
            matching.Add(product);
        }

        var available = new JsonObject();
        if (series["attributes"] is JsonObject all)
            foreach (var (key, node) in all)
            {
                if (node is not JsonObject attribute) continue;
                var entry = attribute.DeepClone().AsObject();
                if (J.Bool(attribute["isOption"]) && attribute["values"] is JsonArray options)
                {
                    // Options that some product has, given every other selection.
                    var others = products.Where(p => constraints.Where(c => J.Long(c["id"]) != J.Long(attribute["id"])).All(c => Fits(p, c))).ToList();
                    entry["values"] = J.Array(options.Where(o => others.Any(p =>
                    {
                        var attr = ProductAttribute(p, attribute);
                        return attr != null && (Queries.Same(attr["optionId"], o?["id"]) || Queries.Same(attr["value"], o?["value"]));
                    })));
                }
                available[key] = entry;
            }
        return new JsonObject { ["attribute"] = available, ["product"] = J.Array(matching) };
    }

    /// <summary>A product's attribute entry for a series attribute, by id or key.</summary>
    static JsonObject ProductAttribute(JsonObject product, JsonObject seriesAttribute)
    {
        if (product["attributes"] is not JsonObject attributes) return null;
        foreach (var (key, node) in attributes)
            if (node is JsonObject a && ((J.Long(a["id"]) != 0 && J.Long(a["id"]) == J.Long(seriesAttribute["id"])) || key == J.Str(seriesAttribute["key"])))
                return a;
        return null;
    }
}
