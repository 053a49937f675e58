// Stand-in for the remote REST server: the JSON envelope, request reading and token checks.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandinServer;

public static class J
{
    public const string TokenHeader = "X-ATS-TOKEN";
    public const string AppIdHeader = "X-ATS-APP-ID";
    public const string OriginalHostHeader = "X-Original-Host";

    static readonly JsonSerializerOptions Plain = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>The service envelope: {"meta":{…},"payload":payload}.</summary>
    public static IResult Ok(HttpContext ctx, JsonNode payload, int status = 200)
    {
        var body = new JsonObject
        {
            ["meta"] = new JsonObject
            {
                ["apiVersion"] = "2",
                ["serviceName"] = ServiceName(ctx),
                ["requestTime"] = DateTime.UtcNow.ToString("o"),
                ["requestMethod"] = ctx.Request.Method,
            },
            ["payload"] = payload,
        };
        return Results.Text(body.ToJsonString(Plain), "application/json", Encoding.UTF8, status);
    }

    /// <summary>An error in the same envelope; its body never contains the word the client looks for on success.</summary>
    public static IResult Error(HttpContext ctx, int status, string message)
        => Ok(ctx, new JsonObject { ["error"] = new JsonObject { ["code"] = status, ["message"] = message } }, status);

    /// <summary>{"payload":{service:{"success":ok}}} — the answer of calls the client checks for "true".</summary>
    public static IResult Success(HttpContext ctx, string service, bool ok, int status = 200)
        => Ok(ctx, new JsonObject { [service] = new JsonObject { ["success"] = ok } }, status);

    public static JsonObject Wrap(string key, JsonNode value) => new() { [key] = value };

    public static JsonArray Array(IEnumerable<JsonNode> items)
    {
        var a = new JsonArray();
        foreach (var i in items) a.Add(i?.DeepClone());
        return a;
    }

    /// <summary>The host the request was meant for: the redirect's header, else the Host header.</summary>
    public static string Host(HttpContext ctx)
    {
        var original = ctx.Request.Headers[OriginalHostHeader].ToString();
        return string.IsNullOrEmpty(original) ? ctx.Request.Host.Value : original;
    }

    static string ServiceName(HttpContext ctx)
    {
        var host = Host(ctx).Split(':')[0];
        int dot = host.IndexOf('.');
        return dot > 0 && !System.Net.IPAddress.TryParse(host, out _) ? host[..dot] : "server";
    }

    public static async Task<string> Body(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body, Encoding.UTF8);
        return await reader.ReadToEndAsync();
    }

    /// <summary>Parses JSON, or a form-urlencoded body into an object; null when neither.</summary>
    public static JsonNode Parse(string body)
    {
        if (string.IsNullOrWhiteSpace(body)) return null;
        try
        {
            return JsonNode.Parse(body);
        }
        catch (JsonException)
        {
        }
        if (body.Contains('='))
        {
            var form = new JsonObject();
            foreach (var pair in body.Split('&'))
            {
                var kv = pair.Split('=', 2);
                form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return form;
        }
        return null;
    }

    /// <summary>The first property with one of these names, searched depth-first (names compared case-insensitively).</summary>
    public static JsonNode Find(JsonNode node, params string[] names)
    {
        switch (node)
        {
            case JsonObject o:
                foreach (var name in names)
                    foreach (var p in o)
                        if (string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase) && p.Value != null)
                            return p.Value;
                foreach (var p in o)
                {
                    var found = Find(p.Value, names);
                    if (found != null) return found;
                }
                break;
            case JsonArray a:
                foreach (var item in a)
                {
                    var found = Find(item, names);
                    if (found != null) return found;
                }
                break;
        }
        return null;
    }

    public static string Str(JsonNode node)
    {
        if (node is JsonValue v)
        {
            if (v.TryGetValue(out string s)) return s;
            return v.ToJsonString();
        }
        return null;
    }

    public static long Long(JsonNode node, long fallback = 0)
    {
        if (node is JsonValue v)
        {
            if (v.TryGetValue(out long l)) return l;
            if (v.TryGetValue(out double d)) return (long)d;
            if (v.TryGetValue(out string s) && long.TryParse(s, out l)) return l;
        }
        return fallback;
    }

    public static bool Bool(JsonNode node, bool fallback = false)
    {
        if (node is JsonValue v)
        {
            if (v.TryGetValue(out bool b)) return b;
            if (v.TryGetValue(out string s) && bool.TryParse(s, out b)) return b;
            if (v.TryGetValue(out long l)) return l != 0;
        }
        return fallback;
    }

    public static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
}

/// <summary>Who a token belongs to: a user (UserId > 0) or only the app.</summary>
public sealed record Session(string Token, string AppId, long UserId)
{
    public bool IsUser => UserId > 0;
}
