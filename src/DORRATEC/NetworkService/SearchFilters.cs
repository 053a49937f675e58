using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// A filter expression, as drawing validation answers it in missing[].filters and as a search
    /// sends it back in "filters": {"and":[...]}, {"or":[...]} or {"field":{"op":value}}. The
    /// expression is kept as the JSON it came in, so it serialises back unchanged.
    /// </summary>
    [Serializable]
    public class SearchFilters
    {
        [JsonExtensionData]
        internal IDictionary<string, JToken> expression = new Dictionary<string, JToken>();
    }
}
