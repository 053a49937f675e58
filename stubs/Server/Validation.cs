// Stand-in for the remote REST server: drawing validation by the seeded category rules.
using System.Text.Json.Nodes;

namespace StandinServer;

/// <summary>
/// A rule (seed data, catalogue.json "rules") says what a drawing whose main product is of
/// mainCategory (and, with "when", matches that filter) still needs: a product of category that
/// matches filters. Rules with "ada" apply only under the accessibility standard.
/// </summary>
public static class Validation
{
    public static JsonObject Validate(Store s, ValidateQuery q)
    {
        var answer = new JsonObject
        {
            ["scores"] = new JsonObject(),
            ["failed"] = new JsonObject(),
            ["missing"] = new JsonArray(),
            ["order"] = new JsonObject(),
            ["passed"] = new JsonObject(),
            ["selfFailed"] = new JsonObject(),
        };
        var products = q.Products.OfType<JsonObject>().ToList();
        var missing = answer["missing"].AsArray();

        // An empty drawing may start with any category: the asked one is what it needs.
        if (products.Count == 0)
        {
            if (q.Category != 0) missing.Add(Missing(s, q.Category, CategoryFilter(q.Category)));
            return answer;
        }

        // The main product: the first whose category has rules, else the first.
        var main = products.FirstOrDefault(p => s.Rules.Any(r => J.Long(r["mainCategory"]) == J.Long(p["category"]))) ?? products[0];
        long mainCategory = J.Long(main["category"]);
        var others = products.Where(p => !ReferenceEquals(p, main)).ToList();

        foreach (var node in s.Rules)
        {
            var rule = node.AsObject();
            if (J.Long(rule["mainCategory"]) != mainCategory) continue;
            if (J.Bool(rule["ada"]) && !q.UseAda) continue;
            if (rule["when"] != null && !Queries.Holds(main, rule["when"])) continue;

            long category = J.Long(rule["category"]);
            string uuid = J.Str(rule["uuid"]);
            var filters = rule["filters"] ?? CategoryFilter(category);
            var ofCategory = others.Where(p => J.Long(p["category"]) == category).ToList();
            bool fits = ofCategory.Any(p => Queries.Holds(p, filters));
            var ruleInfo = new JsonObject
            {
                ["expr"] = $"count(category == {category} and filters) >= 1",
                ["hash"] = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(uuid)))[..12].ToLowerInvariant(),
                ["uuid"] = uuid,
                ["description"] = J.Str(rule["description"]),
                ["weight"] = J.Long(rule["weight"]),
                ["ordinal"] = J.Long(rule["ordinal"]),
            };
            answer["scores"][uuid] = fits ? J.Long(rule["weight"]) : 0;
            answer["order"][category.ToString()] = J.Long(rule["ordinal"]);
            if (fits)
            {
                answer["passed"][uuid] = new JsonObject { ["rule"] = ruleInfo };
                continue;
            }
            string error = ofCategory.Count == 0
                ? $"{CategoryName(s, category)} missing"
                : $"{CategoryName(s, category)} does not fit: {J.Str(rule["description"])}";
            answer["failed"][uuid] = new JsonObject { ["error"] = error, ["rule"] = ruleInfo };
            if (q.Self && category == q.Category && ofCategory.Count > 0)
                answer["selfFailed"][uuid] = new JsonObject { ["error"] = error, ["rule"] = ruleInfo.DeepClone() };
            if (q.Category == 0 || q.Category == category)
                missing.Add(Missing(s, category, filters));
        }
        return answer;
    }

    static JsonObject CategoryFilter(long category)
        => new() { ["and"] = new JsonArray(new JsonObject { ["category"] = new JsonObject { ["eq"] = category } }) };

    static JsonObject Missing(Store s, long category, JsonNode filters) => new()
    {
        ["category"] = new JsonObject { ["id"] = category, ["name"] = CategoryName(s, category) },
        ["filters"] = filters.DeepClone(),
    };

    static string CategoryName(Store s, long category) => J.Str(s.FindCategory(category)?["name"]) ?? category.ToString();
}
