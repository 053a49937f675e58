/*
 * Models a product series as returned by the remote catalog: shared metadata, a configurator
 * definition and per-locale files, with attributes, price and Unity mounting offsets left as raw
 * JSON. Helpers convert the raw parts on demand. SeriesAttributesData yields SeriesAttributeData
 * entries, GetSeriesPrice parses the price into ProductResult.Price, and GetMountingOffsets yields
 * one offset record per entry. Locale-aware lookups on SeriesResultFileMedia pick a Revit or
 * cut-sheet file from a language description and fall back to the unlocalized file.
 * SeriesAttributeDataOptions decides whether an option is available by comparing its status text
 * to enum names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using TaltaTia.Remote.Types;
using DORRATEC.NetworkService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaltaTia.Remote.Types {
  [System.Serializable]
  public class SeriesResult {
    #region properties

    public long id;
    public string name;
    public string productNumber;
    public string description;
    /// <summary>
    /// Raw attribute object; each property value is one attribute record, converted by
    /// SeriesAttributesData.
    /// </summary>
    public JObject attributes;
    public string brand;
    public long brandId;
    public long category;
    public string categoryName;
    public JObject components;
    public SeriesResultConfigurator configurator;
    public CreatorData createdBy;
    public string dateAdded;
    public string dateModified;
    public bool draft;
    /// <summary>
    /// Nullable, so an absent id stays distinct from 0; firmId and draftParentId work the same way.
    /// </summary>
    public long? draftId;
    public long? draftParentId;
    public JObject ean;
    public JObject factoryId;
    public SeriesResultFile file;
    public long? firmId;
    public bool isCompetitor;
    public bool isConfigurator;
    public bool isRanked;
    public JObject locale;
    public string mask;
    public CreatorData modifiedBy;
    public string pimStatus;
    /// <summary>
    /// Raw price JSON; GetSeriesPrice converts it into the typed ProductResult.Price.
    /// </summary>
    public JObject price;
    public JObject sku;
    public string source;
    public string status;
    public string testStatus;
    public ProductResult.ProductResultUnavailability unavailability;
    public JObject upc;

    [System.Serializable]
    public class SeriesResultFile {
      public FileImage images;
      public SeriesResultFileMedia media;
      public SeriesResultFileUnity unity;
    }
    [System.Serializable]
    public class SeriesResultFileMedia {
      public SeriesResultFileMediaLocation en;
      /// <summary>
      /// JsonProperty maps the hyphenated locale keys, which cannot be C# identifiers, onto these
      /// fields.
      /// </summary>
      [JsonProperty("en-ca")]
      public SeriesResultFileMediaLocation en_ca;
      [JsonProperty("en-us")]
      public SeriesResultFileMediaLocation en_us;
      public SeriesResultFileMediaLocation fr;
      [JsonProperty("fr-ca")]
      public SeriesResultFileMediaLocation fr_ca;
      public SeriesResultFileMediaLocation es;
      [JsonProperty("es-us")]
      public SeriesResultFileMediaLocation es_us;
      /// <summary>
      /// Files at this level are unlocalized and serve as the fallback for GetRevitFile and
      /// GetManufacturerCutsheetFile.
      /// </summary>
      public FileData ai_processed;
      public FileData ai_source;
      public FileData bill_of_material;
      public FileData cut_out_template;
      public FileData cad;
      public FileData eml;
      public FileData installation_manual;
      public FileData manufacturer_cutsheet;
      public FileData operation_guide;
      public FileData other;
      public FileData product_summary;
      public FileData revit;
      public FileData roughin;
      public FileData sales_brochure;
      public FileData shop_drawing;
      public FileData sketchup;
      public FileData swatch_sheet;
      public FileData troubleshooting_document;
      public FileData warranty;

      /// <summary>
      /// Get Revit file with fr-ca, en-us, en-ca... locale extensions
      /// </summary>
      public FileData GetRevitFile(string language) {
        Debug.Log("Language " + language);
        FileData returnFile = null;
        // language is matched by lower-cased substring, so it must not be null. Example: "English
        // (Canada)" contains "english" and "canada", so en_ca.revit is tried first, then en.revit.
        // "English (United States)" tries en_us, then en.
        if (language.ToLower().Contains("english")) {
          if (language.ToLower().Contains("canada") && this.en_ca != null && this.en_ca.revit != null) {
            returnFile = this.en_ca.revit;
          } else if (language.ToLower().Contains("united states") && this.en_us != null && this.en_us.revit != null) {
            returnFile = this.en_us.revit;
          } else if (this.en != null && this.en.revit != null) {
            returnFile = this.en.revit;
          }

        } if (language.ToLower().Contains("french")) {
          // The French check is a separate if, not else-if, so when the text names both languages
          // a French match replaces an English one. "French (Canada)" tries fr_ca, then fr.
          if (language.ToLower().Contains("canada") && this.fr_ca != null && this.fr_ca.revit != null) {
            returnFile = this.fr_ca.revit;
          } else if (this.fr != null && this.fr.revit != null) {
            returnFile = this.fr.revit;
          }
        }
        // Falls back to the top-level revit file when no locale matched or the matched locale had
        // none. Other languages, such as Spanish, reach this fallback directly. The result is null
        // only when the top-level file is missing too.
        if (returnFile == null && this.revit != null) {
          returnFile = this.revit;
        }

        return returnFile;
      }

      /// <summary>
      /// Get cut sheet file with fr-ca, en-us, en-ca... locale extensions
      /// </summary>
      public FileData GetManufacturerCutsheetFile(string language) {
        FileData returnFile = null;
        // Same lookup order as GetRevitFile, applied to manufacturer_cutsheet: regional English,
        // then generic English, then Canadian or generic French, then the top-level file.
        if (language.ToLower().Contains("english")) {
          if (language.ToLower().Contains("canada") && this.en_ca != null && this.en_ca.manufacturer_cutsheet != null) {
            returnFile = this.en_ca.manufacturer_cutsheet;
          } else if (language.ToLower().Contains("united states") && this.en_us != null && this.en_us.manufacturer_cutsheet != null) {
            returnFile = this.en_us.manufacturer_cutsheet;
          } else if (this.en != null && this.en.manufacturer_cutsheet != null) {
            returnFile = this.en.manufacturer_cutsheet;
          }

        }
        if (language.ToLower().Contains("french")) {
          if (language.ToLower().Contains("canada") && this.fr_ca != null && this.fr_ca.manufacturer_cutsheet != null) {
            returnFile = this.fr_ca.manufacturer_cutsheet;
          } else if (this.fr != null && this.fr.manufacturer_cutsheet != null) {
            returnFile = this.fr.manufacturer_cutsheet;
          }
        }
        if (returnFile == null && this.manufacturer_cutsheet != null) {
          returnFile = this.manufacturer_cutsheet;
        }

        return returnFile;
      }
    }

    [System.Serializable]
    public class SeriesResultFileMediaLocation {
      public FileData ai_processed;
      public FileData ai_source;
      public FileData bill_of_material;
      public FileData cut_out_template;
      public FileData cad;
      public FileData eml;
      public FileData installation_manual;
      public FileData manufacturer_cutsheet;
      public FileData operation_guide;
      public FileData other;
      public FileData product_summary;
      public FileData revit;
      public FileData roughin;
      public FileData sales_brochure;
      public FileData shop_drawing;
      public FileData sketchup;
      public FileData swatch_sheet;
      public FileData troubleshooting_document;
      public FileData warranty;
    }

    [System.Serializable]
    public class SeriesResultFileUnity {
      public ProductResult.ProductResultFileUnityPlatform windows;
      public ProductResult.ProductResultFileUnityPlatform webgl;
      /// <summary>
      /// Raw JSON whose property values are each one mounting-offset record; GetMountingOffsets
      /// turns them into typed records.
      /// </summary>
      public JObject mountingOffsets;
      public bool smartAssets;
    }

    [System.Serializable]
    public class SeriesResultConfigurator {
      public SeriesResultConfiguratorOptions options;
    }

    [System.Serializable]
    public class SeriesResultConfiguratorOptions {
      public JObject groups;
      public string mask;
      public string name;
    }
    #endregion properties

    // Parse JSON tokens to series attribute data objects
    public SeriesAttributeData[] SeriesAttributesData() {      
      // Returns null, not an empty array, when attributes is null; a present but empty object
      // yields an empty array.
      if (attributes == null || attributes.Children().Equals(null) || attributes.Children().Children() == null)
        return null;

      List<SeriesAttributeData> attributesVar = new List<SeriesAttributeData>();
      // Errors are marked handled, so a bad member is skipped instead of aborting the whole
      // record. JSON nulls are ignored, so those fields keep their defaults.
      JsonSerializerSettings settings = new JsonSerializerSettings {        
        Error = HandleDeserializationError,
        NullValueHandling = NullValueHandling.Ignore
      };

      // Unlike MatchProductResult.MatchProductAttributes, this leaves key unset and keeps null
      // results, so entries line up one-to-one with the property values.
      foreach (JToken attributeItem in this.attributes.Children().Children()) {
        SeriesAttributeData data = JsonConvert.DeserializeObject<SeriesAttributeData>(JsonConvert.SerializeObject(attributeItem), settings);
        attributesVar.Add(data);
      }

      return attributesVar.ToArray();
    }
    
    public ProductResult.Price GetSeriesPrice() { return JsonConvert.DeserializeObject<ProductResult.Price>(price.ToString()); }

    public ProductResult.FileUnityMountingOffsets[] GetMountingOffsets() {
      List<ProductResult.FileUnityMountingOffsets> mountingOffsets = new List<ProductResult.FileUnityMountingOffsets>();

      // file must not be null. A missing unity block or an empty offsets object gives an empty
      // array rather than null.
      if (file.unity == null || file.unity.mountingOffsets == null || file.unity.mountingOffsets.Count == 0) {
        Debug.Log($"No mounting offsets to deserialize in series {id}:{name}");
        return mountingOffsets.ToArray();
      }

      // Each property value is serialized and deserialized on its own. Example:
      // {"a":{"mountHeight":"36"}} yields one record with mountHeight "36" and the other heights
      // unset.
      foreach (JToken item in this.file.unity.mountingOffsets.Children().Children()) {
        string result = JsonConvert.SerializeObject(item);
        Debug.Log("Deserializing mounting offsets: " + result);
        ProductResult.FileUnityMountingOffsets data = JsonConvert.DeserializeObject<ProductResult.FileUnityMountingOffsets>(result, RequestQueries.jsonSerializerSettings);
        mountingOffsets.Add(data);
      }
      return mountingOffsets.ToArray();
    }

    // Handle deserialization errors
    private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs) {
      string errorMessage = errorArgs.ErrorContext.Error.Message;
      // Marks the error handled, so the serializer skips the failing member and keeps going.
      errorArgs.ErrorContext.Handled = true;
    }
  }
  [System.Serializable]
  public class SeriesAttributeData {

    public long id;
    /// <summary>
    /// MatchProductAttributes fills key from the attribute's property name; SeriesAttributesData
    /// leaves it unset.
    /// </summary>
    public string key;
    public string name;    
    public bool isAttribute;
    public bool isOption;
    public bool require;
    public JObject exclude;
    /// <summary>
    /// The selectable options of this attribute.
    /// </summary>
    public SeriesAttributeDataOptions[] values;
  }

  [System.Serializable]
  public class SeriesAttributeDataOptions {
    public long id;
    public string description;
    public JObject[] media; // cannot find complete type signature
    public JObject price;
    public string value;
    public string valueType;    
    public long optionId;
    public string status;
    public JObject suffix;
    public JObject[] exclude;

    /// <summary>
    /// An option counts as unavailable when its status matches any of the four names None,
    /// Discontinued, Deleted or Inactive. Any other status text counts as available.
    /// </summary>
    public bool IsAvailable {
      get => !IsStatusEqual(SeriesAttributesOptionsStatus.None) && !IsStatusEqual(SeriesAttributesOptionsStatus.Discontinued) &&
      !IsStatusEqual(SeriesAttributesOptionsStatus.Deleted) && !IsStatusEqual(SeriesAttributesOptionsStatus.Inactive);
    }

    /// <summary>
    /// Compares the enum member's name, from ToString, with the status text using
    /// DORRATEC.Utils.IsEqual, with its third argument set to false.
    /// </summary>
    public bool IsStatusEqual(SeriesAttributesOptionsStatus optionStatus) =>
      DORRATEC.Utils.IsEqual(optionStatus.ToString(), status, false);
  }
}
