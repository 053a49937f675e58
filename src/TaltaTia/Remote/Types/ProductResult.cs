/*
 * Models one product as returned by the remote catalog. Files, Unity asset-bundle data, mounting
 * offsets, prices and regional unavailability get typed nested shapes. Loosely defined parts such
 * as attributes, ean, locale and meta stay as raw JObjects. Two helpers turn the attributes object
 * into usable data: ProductAttributesData yields display name/description pairs, and
 * GetAttributeData deserializes each entry into ProductAttributeData. Both walk the same shape, an
 * object whose property values are the attribute records.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

namespace TaltaTia.Remote.Types {
  [System.Serializable]
  public class ProductResult {
    #region properties

    public long id;
    public string name;
    /// <summary>
    /// Attribute records keyed by property name; each property value is an object with fields such
    /// as name and description, read by the helpers below.
    /// </summary>
    public JObject attributes;
    public string brand;
    public long category;
    public string categoryName;
    public CreatorData createdBy;
    public string dateAdded;
    public JObject dateModified;
    public string description;
    public bool draft;
    public long draftParentId;
    public JObject ean;
    public JObject factoryId;
    /// <summary>
    /// Groups the images, the Unity bundle data and downloadable media such as Revit files, cut
    /// sheets and rough-in documents.
    /// </summary>
    public ProductResultFile file;
    public bool isCompetitor;
    public JObject itemNumber;
    public JObject locale;
    public JObject meta;
    public CreatorData modifiedBy;
    /// <summary>
    /// Typed price, unlike SeriesResult.price, which stays raw JSON until GetSeriesPrice converts
    /// it.
    /// </summary>
    public Price price;
    public string productNumber;
    public long series;
    public string sku;
    public string source;
    public string status;
    public string testStatus;
    public ProductResultUnavailability unavailability;
    public string upc;

    /// <summary>
    /// Amounts are strings, not numbers, so each field holds whatever text the server sent.
    /// </summary>
    [System.Serializable]
    public class USD {
      public String cost;
      public String list;
      public String sell;
    }

    [System.Serializable]
    public class CAD {
      public String cost;
      public String list;
      public String sell;
    }

    [System.Serializable]
    public class Default {
      public USD USD;
      public CAD CAD;
    }

    [System.Serializable]
    public class Price {
      /// <summary>
      /// The @ escapes the keyword, so this field binds to the JSON key "default".
      /// </summary>
      public Default @default;
    }

    [System.Serializable]
    public class ProductResultFile {
      public FileImage images;
      public ProductResultFileUnity unity;
      public ProductResultFileMedia media;
    }
    [System.Serializable]
    public class ProductResultFileMedia {
      public FileData revit;
      public FileData manufacturer_cutsheet;
      public FileData roughin;
    }
    [System.Serializable]
    public class ProductResultFileUnity {
      public string assetBundle;
      public ProductResultFileUnityPlatform windows;
      public ProductResultFileUnityPlatform webgl;
      /// <summary>
      /// Mounting heights are typed here, while SeriesResultFileUnity keeps the same records in a
      /// raw JObject.
      /// </summary>
      public FileUnityMountingOffsets mountingOffsets;
    }
    [System.Serializable]
    public class ProductResultFileUnityPlatform {
      public string assetBundle;
      public string assetBundleVersion;
    }
    [System.Serializable]
    public class FileUnityMountingOffsets {
      public string mountHeight;
      public string handicapHeight;
      public string childHeight;
      public string mountTop;
      public string mountUnder;
      public string mountCountertop;
      public string OBCHeight;
      public string ADAHeight;
      public string NBCHeight;
    }
    /// <summary>
    /// These wrappers nest a single platform under unity.windows or unity.webgl, matching JSON that
    /// carries only that one branch.
    /// </summary>
    [System.Serializable]
    public class ProductResultFileUnityWindows {
      public ProductResultFileUnityPlatformWindows unity;
    }
    [System.Serializable]
    public class ProductResultFileUnityPlatformWindows {
      public ProductResultFileUnityPlatform windows;
    }
    [System.Serializable]
    public class ProductResultFileUnityWebGL {
      public ProductResultFileUnityPlatformWebGL unity;
    }
    [System.Serializable]
    public class ProductResultFileUnityPlatformWebGL {
      public ProductResultFileUnityPlatform webgl;
    }
    [System.Serializable]
    public class ProductResultFileUnityMountingOffsets {
      public FileUnityMountingOffsets mountingOffsets;

      /// <summary>
      /// The constructor makes mountingOffsets start non-null, so heights can be set on a new
      /// instance right away.
      /// </summary>
      public ProductResultFileUnityMountingOffsets() {
        mountingOffsets = new FileUnityMountingOffsets();
      }
    }
    [System.Serializable]
    public class ProductResultMedia {
      public ProductResultMediaImages images;
    }
    [System.Serializable]
    public class ProductResultMediaImages {
      public string main;
    }
    [System.Serializable]
    public class ProductResultUnavailability {
      /// <summary>
      /// Binds the JSON key "default" to container, because default is a C# keyword.
      /// </summary>
      [JsonProperty("default")]
      public ProductResultUnavailabilityContainer container;
    }
    [System.Serializable]
    public class ProductResultUnavailabilityContainer {
      /// <summary>
      /// Each region level lists id/value entries for where the product is unavailable.
      /// </summary>
      public ProductResultUnavailabilityCountry[] country;
      public ProductResultUnavailabilityCountry[] province;
      public ProductResultUnavailabilityCountry[] city;
    }
    [System.Serializable]
    public class ProductResultUnavailabilityCountry {
      public long id;
      public string value;
    }

    // Parse JSON tokens to a list of name/description pairs
    public List<(string, string)> ProductAttributesData() {
      List<(string, string)> attributesVar = new List<(string, string)>();

      // Count > 0 also rejects an empty object; in that case only a log line is written and an
      // empty list is returned.
      if (this.attributes != null && this.attributes.Count > 0) {
        // Walks the property values, each an attribute record; records without a name are skipped.
        foreach (JToken attributeItem in this.attributes.Children().Children()) {
          string name = (string)attributeItem["name"];
          if (!string.IsNullOrEmpty(name)) {
            // Uppercase the name start
            string uppercasedName = name.Substring(0, 1).ToUpper() + name.Substring(1);
            // description is null when the record has none, and the pair is added anyway.
            string description = (string)attributeItem["description"];
            attributesVar.Add((uppercasedName, description));
          }
        }
      } else {
        UnityEngine.Debug.Log($"Error stringing attributes in product {this.id}:{this.productNumber} - no attribute data");
      }

      return attributesVar;
    }

    /// <summary>
    /// Mapper for the product attribute properties from the product results container
    /// </summary>
    public ProductAttributeData[] GetAttributeData() {
      List<ProductAttributeData> attributesVar = new List<ProductAttributeData>();
      // Returns an empty array, not null, when there is nothing to map.
      if (this.attributes == null || this.attributes.Count == 0) {
        UnityEngine.Debug.Log($"No product attributes to deserialize in product {this.id}:{this.productNumber}");
        return attributesVar.ToArray();
      }

      int failCounter = 0;
      foreach (JToken attributeItem in this.attributes.Children().Children()) {
        // Each value is serialized back to text and deserialized with the shared
        // RequestQueries.jsonSerializerSettings. Results are added without a null check, so the
        // array keeps one slot per attribute value, in order.
        ProductAttributeData data = JsonConvert.DeserializeObject<ProductAttributeData>(JsonConvert.SerializeObject(attributeItem), RequestQueries.jsonSerializerSettings);
        attributesVar.Add(data);
        failCounter++;
      }
      return attributesVar.ToArray();
    }

    // Handle deserialization errors
    private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs) {
      string errorMessage = errorArgs.ErrorContext.Error.Message;
      // Marks the error handled, so deserialization goes on past the failing member.
      errorArgs.ErrorContext.Handled = true;
    }
    #endregion properties
  }
}
