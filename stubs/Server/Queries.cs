// Stand-in for the remote REST server: reads the client's query bodies and evaluates their filters on records.
using System.Globalization;
using System.Text.Json.Nodes;

namespace StandinServer;

/// <summary>The search envelope: {"filters":FilterExpr, "attributes":[Group], "offset", "limit"}.</summary>
public sealed record SearchQuery(JsonNode Filters, JsonArray Groups, int Offset, int Limit);

/// <summary>A validation body: {"products", "useAccessibilityStandard", "category", "self", "includeSelf"}.</summary>
public sealed record ValidateQuery(JsonArray Products, bool UseAda, long Category, bool Self, bool IncludeSelf);

public static class Queries
{
    public static SearchQuery ReadSearch(string body)
    {
        var q = J.Parse(body) as JsonObject ?? new JsonObject();
        int limit = (int)J.Long(q["limit"], 50);
        return new SearchQuery(q["filters"], q["attributes"] as JsonArray ?? new JsonArray(), Math.Max(0, (int)J.Long(q["offset"])), limit <= 0 ? 50 : limit);
    }

    /// <summary>Filters and pages records; the page, the count before paging, and the next page's offset.</summary>
    public static (List<JsonObject> Page, int Count) Run(IEnumerable<JsonObject> records, SearchQuery q)
    {
        var found = records.Where(r => Holds(r, q.Filters) && q.Groups.All(g => GroupHolds(r, g))).ToList();
        return (found.Skip(q.Offset).Take(q.Limit).ToList(), found.Count);
    }

    /// <summary>count, hasNextPage and options {limit, offset of the next page} of a search answer.</summary>
    public static void AddPaging(JsonObject answer, SearchQuery q, int returned, int count)
    {
        answer["count"] = count;
        answer["hasNextPage"] = q.Offset + returned < count;
        answer["options"] = new JsonObject { ["limit"] = q.Limit, ["offset"] = q.Offset + returned };
    }

    /// <summary>?draft=false (or absent): published only; true: drafts only; null: both.</summary>
    public static bool DraftAllowed(HttpContext ctx, JsonObject record)
    {
        string draft = ctx.Request.Query["draft"].ToString();
        bool isDraft = J.Bool(record["draft"]);
        return draft switch
        {
            "true" => isDraft,
            "null" => true,
            _ => !isDraft,
        };
    }

    public static bool Holds(JsonObject record, JsonNode expr)
    {
        if (expr is not JsonObject o) return true;
        foreach (var (key, value) in o)
        {
            bool ok = key switch
            {
                "and" => value is not JsonArray all || all.All(e => Holds(record, e)),
                "or" => value is not JsonArray any || any.Count == 0 || any.Any(e => Holds(record, e)),
                _ => Condition(record, key, value),
            };
            if (!ok) return false;
        }
        return true;
    }

    static bool Condition(JsonObject record, string field, JsonNode ops)
    {
        var values = FieldValues(record, field);
        if (ops is not JsonObject o) return values.Any(v => Same(v, ops));
        foreach (var (op, operand) in o)
        {
            bool ok = op switch
            {
                "eq" => values.Any(v => Same(v, operand)),
                "ne" => !values.Any(v => Same(v, operand)),
                "in" => operand is JsonArray list && values.Any(v => list.Any(x => Same(v, x))),
                "like" => values.Any(v => (Text(v) ?? "").Contains(Text(operand) ?? "", StringComparison.OrdinalIgnoreCase)),
                _ => false,
            };
            if (!ok) return false;
        }
        return true;
    }

    /// <summary>A group holds when the field equals any of its values (no values: holds).</summary>
    public static bool GroupHolds(JsonObject record, JsonNode group)
    {
        string field = J.Str(group?["value"]);
        if (string.IsNullOrEmpty(field)) return true;
        if (field == "dorratecData") return HasDorratecData(record);
        if (group["values"] is not JsonArray options || options.Count == 0) return true;
        var values = FieldValues(record, field);
        return options.Any(opt => values.Any(v => Same(v, opt?["value"])));
    }

    public static bool HasDorratecData(JsonObject record)
        => !string.IsNullOrEmpty(J.Str(record["file"]?["unity"]?["windows"]?["assetBundle"]));

    /// <summary>
    /// The values a field has on a record: a top-level member, the computed dorratecData, or an
    /// attribute (a product's entry by its value and optionId, a series' by its values' value and id).
    /// </summary>
    static List<JsonNode> FieldValues(JsonObject record, string field)
    {
        var result = new List<JsonNode>();
        if (field == "dorratecData")
        {
            result.Add(JsonValue.Create(HasDorratecData(record)));
            return result;
        }
        if (field != "attributes")
            foreach (var (key, value) in record)
                if (string.Equals(key, field, StringComparison.OrdinalIgnoreCase))
                {
                    if (value is JsonArray a) result.AddRange(a);
                    else result.Add(value);
                    return result;
                }
        if (record["attributes"] is JsonObject attributes)
            foreach (var (key, entry) in attributes)
            {
                if (entry is not JsonObject e) continue;
                if (key != field && J.Str(e["key"]) != field && J.Str(e["id"]) != field) continue;
                if (e["values"] is JsonArray options)
                    foreach (var opt in options)
                    {
                        result.Add(opt?["value"]);
                        result.Add(opt?["id"]);
                    }
                else
                {
                    result.Add(e["value"]);
                    result.Add(e["optionId"]);
                }
            }
        return result;
    }

    static string Text(JsonNode n) => n is JsonValue ? J.Str(n) : n?.ToJsonString();

    /// <summary>Numbers (and numeric strings) as numbers; strings and booleans as text, ignoring case.</summary>
    public static bool Same(JsonNode a, JsonNode b)
    {
        if (a == null || b == null) return a == null && b == null;
        if (a is not JsonValue || b is not JsonValue) return false;
        string sa = Text(a), sb = Text(b);
        if (double.TryParse(sa, NumberStyles.Float, CultureInfo.InvariantCulture, out var da)
            && double.TryParse(sb, NumberStyles.Float, CultureInfo.InvariantCulture, out var db))
            return da == db;
        return string.Equals(sa, sb, StringComparison.OrdinalIgnoreCase);
    }

    public static ValidateQuery ReadValidate(JsonNode body)
        => new(body?["products"] as JsonArray ?? new JsonArray(),
               J.Bool(body?["useAccessibilityStandard"]),
               J.Long(body?["category"]),
               J.Bool(body?["self"]),
               J.Bool(body?["includeSelf"]));
}
