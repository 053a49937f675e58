// Stand-in for the remote REST server: reference lists and the hosts the code names itself
// (environment list, category images, analytics, geo lookup).
using System.Text.Json.Nodes;

namespace StandinServer;

public static partial class Routes
{
    public static void MapLists(WebApplication app, Store s)
    {
        // Reference lists need only a known app id.
        IResult List(HttpContext ctx, string key, JsonNode items)
        {
            if (!s.IsApp(AppIdOf(ctx))) return J.Error(ctx, 403, "unknown app id");
            return J.Ok(ctx, J.Wrap("list", J.Wrap(key, items?.DeepClone() ?? new JsonArray())));
        }

        app.MapGet("/countries", (HttpContext ctx) => List(ctx, "listItems", s.Lists["countries"]));
        app.MapGet("/states/{countryId}", (HttpContext ctx, string countryId) => List(ctx, "listItems", s.Lists["states"][countryId]));
        app.MapGet("/cities/{stateId}", (HttpContext ctx, string stateId) => List(ctx, "listItems", s.Lists["cities"][stateId]));
        app.MapGet("/buildingclass", (HttpContext ctx) => List(ctx, "listItems", s.Lists["buildingClasses"]));
        app.MapGet("/buildingtype/{classId}", (HttpContext ctx, string classId) => List(ctx, "listItems", s.Lists["buildingTypes"][classId]));
        app.MapGet("/firm/types", (HttpContext ctx) => List(ctx, "firmTypes", s.Lists["firmTypes"]));
    }

    public static void MapHosts(WebApplication app, Store s)
    {
        // EXTERNAL_CONFIG_URI: the environment list, bare JSON.
        app.MapGet("/config/env_version.json", () => Results.Text(s.Environments.ToJsonString(), "application/json"));

        // API_CATEGORY_IMAGE (static.<env>.catalog.example): a blank PNG for each product type's png name.
        app.MapGet("/product-categories/png/{name}", (HttpContext ctx, string name) =>
        {
            foreach (var group in s.Categories)
                foreach (var type in group["productTypes"].AsArray())
                    if (J.Str(type["png"]) == name) return Results.File(Png.Blank(CategoryImageSize, CategoryImageSize), "image/png");
            return J.Error(ctx, 404, "no such category image");
        });

        // Analytics (api.amplitude.com/2/httpapi): events are recorded.
        app.MapPost("/2/httpapi", async (HttpContext ctx) =>
        {
            var body = J.Parse(await J.Body(ctx.Request));
            int count = 0;
            foreach (var e in body?["events"] as JsonArray ?? new JsonArray())
            {
                s.AnalyticsEvents.Add(e?.DeepClone());
                count++;
            }
            return Results.Json(new { code = 200, events_ingested = count, server_upload_time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
        });

        // Geo lookup: ipinfo.io/ip gives the caller's address, ip-api.com/json/ its (seeded) location.
        app.MapGet("/ip", (HttpContext ctx) => Results.Text(ctx.Connection.RemoteIpAddress?.ToString() ?? "127.0.0.1"));
        app.MapPost("/json/{**rest}", async (HttpContext ctx) =>
        {
            string ip = Uri.UnescapeDataString((await J.Body(ctx.Request)).Trim());
            s.GeoLookups.Add(ip);
            var answer = s.Geo.DeepClone().AsObject();
            answer["query"] = ip;
            answer["status"] = "success";
            return Results.Text(answer.ToJsonString(), "application/json");
        });
    }
}
