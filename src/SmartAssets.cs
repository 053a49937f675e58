/*
 * Turns a product's series attribute data into a flat list of sorted attributes, and matches
 * attribute names against configured series setups. UpdateAttributes clears the list and rebuilds
 * it from productObject, which SetProductObject must supply first, and sets listPopulated only
 * after a full rebuild. CheckForSeries finds the first configuration for a name and hands it to
 * the static ProcessFBX and ProcessMaterial delegates. These delegates are shared by every
 * instance and must be assigned before a matching configuration has either flag set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORRATEC;
using TaltaTia.Remote;
using TaltaTia.Remote.Types;
using UnityEngine;
using ProductResult = TaltaTia.Remote.Types.ProductResult;

public class SmartAssets : MonoBehaviour
{
    public ProductObject productObject;
    [SerializeField] private List<SortedAttributes> _sortedAttributesList = new List<SortedAttributes>();
    [SerializeField] public List<SeriesConfiguration> configurations;

    /// <summary>
    /// False while the list is being rebuilt or after a failed rebuild; true only once
    /// UpdateAttributes finishes.
    /// </summary>
    public bool listPopulated;

    /// <summary>
    /// Static, so one assignment serves every SmartAssets instance, and the last assignment wins.
    /// </summary>
    public static Action<SeriesConfiguration> ProcessFBX;
    public static Action<SeriesConfiguration> ProcessMaterial;

    public void SetProductObject(ProductObject productObject)
    {
        this.productObject = productObject;
    }

    public List<SortedAttributes> GetSortedAttributes()
    {
        return _sortedAttributesList;
    }

    #region Check Configurations

    /// <summary>
    /// When a configuration has both flags set, ProcessFBX runs before ProcessMaterial. A set flag
    /// with an unassigned delegate throws NullReferenceException.
    /// </summary>
    public void CheckForSeries(string attribute)
    {
        SeriesConfiguration series = GetConfigurations(attribute);
        if (series != null)
        {
            print("Product Found "+ series.attributesName);
           
            if (series.hasFBX)
            {
                ProcessFBX(series);
            }

            if (series.hasMaterial)
            {
                ProcessMaterial(series);
            }
        }
        else
        {
            print("No config found for "+attribute);
        }
    }

    /// <summary>
    /// Returns the first configuration whose attributesName equals value exactly, case included, or
    /// null when none does. With two WALNUT entries, the earlier one is returned.
    /// </summary>
    public SeriesConfiguration GetConfigurations(string value)
    {
        List<SeriesConfiguration> ser = configurations.Where(x => x.attributesName == value).ToList();
        if (ser.Count > 0)
        {
            return ser[0];
        }

        return null;
    }

    #endregion
    
    /// <summary>
    /// Contains no await, so it runs to completion synchronously and returns an already finished
    /// task. productObject must be set, because its series is read without a null check.
    /// </summary>
    public async Task<bool> UpdateAttributes()
    {
        Debug.Log("Updating Attributes");
        listPopulated = false;
        // Clearing first means an early false return leaves the list empty rather than holding the
        // previous series.
        _sortedAttributesList.Clear();
        Debug.Log("Cleared Old Data");
        if (productObject.series == null)
        {
            Debug.Log("<color=red>No Series Found</color>");
            return false;
        }

        if (productObject.series.attributes == null)
        {
            Debug.Log("<color=red>Lost Series Attribute Data - Please Refresh series Data on Product Object</color>\n"+Newtonsoft.Json.JsonConvert.SerializeObject(productObject.series));
            return false;
        }
        Debug.Log("Continuing with sorting attributes");
        // Entries are processed in the order returned, and the list keeps that order.
        SeriesAttributeData[] data = productObject.series.SeriesAttributesData();
        Debug.Log("There is a data "+data.Length);
        SortedAttributes attribute = new SortedAttributes();
        foreach (var attr in data)
        {
            // A new instance per entry keeps each added item separate; reusing one object would
            // make every list slot point to the same object.
            attribute = new SortedAttributes();
            // Both branches copy the same fields; only the log line differs.
            if (!attr.isAttribute)
            {
                print("Key " + attr.key);
                attribute.key = attr.key;
                attribute.isAttribute = attr.isAttribute;
                attribute.isOption = attr.isOption;
                attribute.isRequired = attr.require;
                // Copies each value's text in order. An entry with key OPTIONS and values XL and L
                // becomes a SortedAttributes with key OPTIONS and attribute list XL, L.
                for (int i = 0; i < attr.values.Length; i++)
                {
                    attribute.attribute.Add(attr.values[i].value);
                }

                _sortedAttributesList.Add(attribute);
                attribute = null;
            }
            else
            {
                print($"Key {attr.key} | Length {attr.values.Length}");
                attribute.key = attr.key;
                attribute.isAttribute = attr.isAttribute;
                attribute.isOption = attr.isOption;
                attribute.isRequired = attr.require;
                for (int i = 0; i < attr.values.Length; i++)
                {
                    attribute.attribute.Add(attr.values[i].value);
                }

                _sortedAttributesList.Add(attribute);
                attribute = null;
            }
        }

        Debug.Log("<color=#0EFF00>SMART ASSET SERIES UPDATED</color>");
        listPopulated = true;
        return true;
    }
}

/// <summary>
/// One attribute key with its plain string values, plus the option, required and attribute flags
/// copied from the series data.
/// </summary>
[System.Serializable]
public class SortedAttributes
{
    public string key;//stores the key value { e.g SERIES.. OPTIONS.. INTERIOR.. EXTERIOR.. }
    [HideInInspector]
    public bool isOption;
    [HideInInspector]
    public bool isRequired;
    [HideInInspector]
    public bool isAttribute;
    public List<string> attribute = new List<string>();//stores the value ie XL
}

/// <summary>
/// Inspector-edited setup tying an attribute name under a key to models, a material choice and
/// mounting offsets. hasFBX and hasMaterial decide which delegates CheckForSeries calls.
/// </summary>
[System.Serializable]
public class SeriesConfiguration
{
    public string attributeKey;//key of attribute this configuration is meant to be on (e.g OPTIONS, INTERIORS, EXTERIORS)
    public string attributesName;//this is the thing we are looking for inside of attributeKey (e.g INTERIOR, RADIUS, WALNUT)
    [HideInInspector]
    public bool hasMaterial = false;
    [HideInInspector]
    public bool hasFBX = false;
    public List<GameObject> FBX;
    public string selectedMaterial;
    [HideInInspector]
    public List<string> availableMaterials;
    public ProductResult.FileUnityMountingOffsets selectedOffset; //Mounting data

    public bool hasMountingOffset = false;

    public bool isOption = true;
}
