/*
 * Serializable record for one product attribute, filled by ProductResult.GetAttributeData, with
 * its price left as raw JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine.Networking;

namespace TaltaTia.Remote.Types {
  [System.Serializable]
  public class ProductAttributeData {
    public long id;
    public long optionId;
    public string name;
    public string description;
    /// <summary>
    /// Left untyped, so the currency structure is not checked when deserializing.
    /// </summary>
    public JObject price;
    public string unit;
    public string value;
    public string valueType;
    public string suffix;
    public string key;
    public string attributeKey;
  }
}
