/*
 * Models the response of a product-match request: a payload holding the matched products plus a
 * raw attribute object. MatchProductAttributes turns that raw object into SeriesAttributeData
 * entries. It first reads the top-level property names with a token reader, then deserializes each
 * property's value, and pairs the two by position.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Networking;

namespace TaltaTia.Remote.Types {
  [System.Serializable]
  public class MatchProductResponse : AbstractResponse {
    public MatchProductPayload payload;

    [System.Serializable]
    public class MatchProductPayload {
      public MatchProductResult product;
    }
  }

  [System.Serializable]
  public class MatchProductResult {
    /// <summary>
    /// Raw attribute object whose property names become the key of each entry that
    /// MatchProductAttributes builds.
    /// </summary>
    public JObject attribute;
    public ProductResult[] product;

    // Parse JSON tokens to series attribute data objects
    public SeriesAttributeData[] MatchProductAttributes() {      
      if (attribute == null || attribute.Children().Equals(null) || attribute.Children().Children() == null)
        return null;

      List<SeriesAttributeData> attributesVar = new List<SeriesAttributeData>();
      JsonSerializerSettings settings = new JsonSerializerSettings {
        Error = HandleDeserializationError,
        NullValueHandling = NullValueHandling.Ignore
      };
      // The first pass over the serialized JSON collects only the top-level property names. Depth
      // rises on StartObject and falls on EndObject, so the outer object is depth 1 and names
      // inside nested values (depth 2 or deeper) are skipped.
      using (var reader = new JsonTextReader(new StringReader(attribute.ToString()))) {
        int tabLevel = 0;
        List<string> propertyNames = new List<string>();
        while (reader.Read()) {
          // If token type is "StartObject" go one level deeper
          if ((reader.TokenType.ToString() ?? String.Empty) == "StartObject") {
            tabLevel += 1;
          }

          // If token type is "EndObject" go one level up
          if ((reader.TokenType.ToString() ?? String.Empty) == "EndObject") {
            tabLevel -= 1;
          }

          if ((reader.TokenType.ToString() ?? String.Empty) == "PropertyName" && tabLevel == 1) {
            propertyNames.Add(reader.Value?.ToString() ?? "");
          }
        }
        int counter = 0;
        // The second pass walks the same properties. Children() yields the JProperty entries and
        // Children() again their values, in the same order as the names gathered above. Example:
        // {"finish":{...},"size":{...}} gives the names [finish, size], and the two values become
        // entries keyed finish and size.
        foreach (JToken attributeItem in this.attribute.Children().Children()) {
          SeriesAttributeData data = JsonConvert.DeserializeObject<SeriesAttributeData>(JsonConvert.SerializeObject(attributeItem), settings);
          if (data != null) {
            // counter advances even when a value deserializes to null, so later names stay aligned
            // with their values.
            data.key = propertyNames[counter];
            attributesVar.Add(data);
          }
          counter++;
        }
      }
      return attributesVar.ToArray();
    }

    // Handle deserialization errors
    private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs) {
      string errorMessage = errorArgs.ErrorContext.Error.Message;
      // Marking the error handled makes the serializer skip the failing member and go on instead
      // of throwing.
      errorArgs.ErrorContext.Handled = true;
    }
  }
}
