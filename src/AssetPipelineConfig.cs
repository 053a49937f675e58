/*
 * Shared constants and static helpers for the asset pipeline. It holds status enums, marker
 * characters for reading product numbers and ids out of model file names, builders for
 * per-environment service URIs, and two preset locations. All members are static or constant;
 * nothing needs an instance.
 */
using System;
using UnityEngine;

public class AssetPipelineConfig
{
    /// <summary>
    /// Numbering starts at 1 (active = 1 through test = 5), so 0 is not a named member.
    /// </summary>
    public enum DB_Status
    {
        active = 1,
        discontinued,
        inactive,
        deleted,
        test
    }

    /// <summary>
    /// Starts at 1, so Verified = 1 and the last member is 4.
    /// </summary>
    public enum DB_Test_Status
    {
        Verified = 1,
        Pending,
        Complete,
        DORRATECReady,
    }

    /// <summary>
    /// Starts at 1, so Draft = 1 through Published = 5.
    /// </summary>
    public enum DB_PIM_Status
    {
        Draft = 1,
        Pending_for_Approval,
        Approved,
        Changes_Required,
        Published,
    }

    public const string URI_PREFIX = "https://";
    /// <summary>
    /// The product number follows the last '#', and the product id follows the last '='.
    /// </summary>
    public const char productNumberChar = '#';
    public const char productIdChar = '=';
    /// <summary>
    /// These stand in for '/', ' and " in file names and are turned back by ParseProductNumber.
    /// </summary>
    public const char slashPlaceholderChar = '%';
    public const char quotationPlaceholderChar = '^';
    public const char doubleQuotationPlaceholderChar = '$';
    public const string APP_ID_DORRATEC_WINDOWS = "YOUR_DORRATEC_WINDOWS_APP_ID";
    public const string APP_ID_DORRATEC_WEBGL = "YOUR_DORRATEC_WEBGL_APP_ID";
    public const string APP_ID_WORKERS = "YOUR_WORKERS_APP_ID";
    /// <summary>
    /// Static and mutable, shared by the whole process, and empty until assigned.
    /// </summary>
    public static string username = "";
    public static string password = "";
    /// <summary>
    /// Every "(Clone)" is removed first, then the text after the last '#' is taken and placeholders
    /// are replaced. Example: "Desk#AB%12(Clone)" becomes "Desk#AB%12", then "AB%12", then "AB/12".
    /// With no '#', LastIndexOf gives -1, so the whole name is returned.
    /// </summary>
    public static string ParseProductNumber(string fbxName)
    {
        var productName = fbxName;
        if (productName.Contains("(Clone)"))
        {
            productName = productName.Replace("(Clone)", "");
        }
        var productNumber = productName.Substring(productName.LastIndexOf(productNumberChar) + 1);
        if (string.IsNullOrEmpty(productNumber))
        {
            // A trailing '#' leaves an empty string, which returns null.
            Debug.LogWarning($"<color=orange>No product number found in {productName} after the {productNumberChar}!</color>");
            return null;
        }
        if (productNumber.Contains(productNumberChar.ToString()))
        {
            Debug.LogWarning($"<color=orange>File name {productName} is invalid because it has more than one {productNumberChar} in it!</color>");
        }
        if (productNumber.Contains(slashPlaceholderChar.ToString()))
        {
            productNumber = productNumber.Replace(slashPlaceholderChar, '/');
        }
        if (productNumber.Contains(quotationPlaceholderChar.ToString()))
        {
            productNumber = productNumber.Replace(quotationPlaceholderChar, '\'');
        }
        if (productNumber.Contains(doubleQuotationPlaceholderChar.ToString()))
        {
            productNumber = productNumber.Replace(doubleQuotationPlaceholderChar, '"');
        }

        return productNumber;
    }

    /// <summary>
    /// Returns null unless the name contains '=' followed by text that int.TryParse accepts.
    /// "Chair=12345" gives "12345", while "Chair=12a", "Chair=" and values beyond the int range
    /// give null. In "Desk#A1=42" the product number is "A1=42" and the id is "42".
    /// </summary>
    public static string ParseProductId(string fbxName)
    {
        var productName = fbxName;
        string productId = null;
        if (productName.Contains("(Clone)"))
        {
            productName = productName.Replace("(Clone)", "");
        }

        if (productName.Contains(productIdChar.ToString()))
        {
            productId = productName.Substring(productName.LastIndexOf(productIdChar) + 1);
            if (string.IsNullOrEmpty(productId))
            {
                Debug.LogWarning($"<color=orange>No product id found in {productName} after the {productIdChar}!</color>");
                productId = null;
            }
            else if (!int.TryParse(productId, out int parseId))
            {
                Debug.LogWarning($"<color=orange>File name {productName} is invalid because it is not a Long</color>");
                productId = null;
            }
        }

        return productId;
    }

    /// <summary>
    /// The environment member name is lower-cased into the host, so a member named Dev gives the
    /// segment "dev".
    /// </summary>
    public static string AUTH_LOGIN_URI(ENVIRONMENT env)
    {
        return $"{URI_PREFIX}auth-service.{env.ToString().ToLower()}.service-api.example/login";
    }

    /// <summary>
    /// specId and drawingId are concatenated as given, without URL encoding.
    /// </summary>
    public static string DRAWING_URI(ENVIRONMENT env, string specId, string drawingId)
    {
        return $"{URI_PREFIX}spec-service.{env.ToString().ToLower()}.service-api.example/spec/" + specId + "/drawing/" + drawingId;
    }

    public static string DRAWING_VALIDATE_URI(ENVIRONMENT env, string specId, string drawingId)
    {
        return DRAWING_URI(env, specId, drawingId) + "/validate";
    }

    public static string FILE_URI(ENVIRONMENT env)
    {
        return $"{URI_PREFIX}file-service.{env.ToString().ToLower()}.service-api.example/file";
    }

    public static string PRODUCT_PIM_URI(ENVIRONMENT env)
    {
        return $"{URI_PREFIX}pim-service.{env.ToString().ToLower()}.service-api.example/product";
    }

    public static string SERIES_PIM_URI(ENVIRONMENT env)
    {
        return $"{URI_PREFIX}pim-service.{env.ToString().ToLower()}.service-api.example/series";
    }

    /// <summary>
    /// Extends the product URI with "/{productId}/unity".
    /// </summary>
    public static string PRODUCT_PIM_UNITY_URI(ENVIRONMENT env, string productId)
    {
        return PRODUCT_PIM_URI(env) + $"/{productId}/unity";
    }

    public static string SERIES_SEARCH_URI(ENVIRONMENT env)
    {
        return $"{URI_PREFIX}product-service.{env.ToString().ToLower()}.service-api.example/search/seriess";
    }

    public static string PRODUCT_SEARCH_URI(ENVIRONMENT env)
    {
        return $"{URI_PREFIX}product-service.{env.ToString().ToLower()}.service-api.example/search/products";
    }

    public static string PRODUCT_URI(ENVIRONMENT env, string productId)
    {
        return $"{URI_PREFIX}product-service.{env.ToString().ToLower()}.service-api.example/product/{productId}";
    }

    public static string SERIES_URI(ENVIRONMENT env, string seriesId)
    {
        return $"{URI_PREFIX}product-service.{env.ToString().ToLower()}.service-api.example/series/{seriesId}";
    }

    public static string SPEC_URI(ENVIRONMENT env, string specId)
    {
        return $"{URI_PREFIX}spec-service.{env.ToString().ToLower()}.service-api.example/spec2/v2/spec/{specId}";
    }

    public static string PRODUCT_MATERIAL_UPLOAD_URI(ENVIRONMENT env, string platform, string fileId)
    {
        return $"{URI_PREFIX}product-service.{env.ToString().ToLower()}.service-api.example/unity/material/{platform}/{fileId}";
    }

    /// <summary>
    /// Builds a new object on every call, so a caller can change the result without affecting other
    /// callers.
    /// </summary>
    public static TaltaTia.Remote.Types.LocationData LOCATION_CAD()
    {
        var location = new TaltaTia.Remote.Types.LocationData();
        location.city = new TaltaTia.Remote.Types.LocationData.LocationInfo();
        location.city.id = 6167865;
        location.city.value = "Toronto";
        location.country = new TaltaTia.Remote.Types.LocationData.LocationInfo();
        location.country.id = 6251999;
        location.country.value = "Canada";
        location.province = new TaltaTia.Remote.Types.LocationData.LocationInfo();
        location.province.id = 6093943;
        location.province.value = "Ontario";
        return location;
    }

    public static TaltaTia.Remote.Types.LocationData LOCATION_USA()
    {
        var location = new TaltaTia.Remote.Types.LocationData();
        location.city = new TaltaTia.Remote.Types.LocationData.LocationInfo();
        location.city.id = 5128581;
        location.city.value = "New York City";
        location.country = new TaltaTia.Remote.Types.LocationData.LocationInfo();
        location.country.id = 6252001;
        location.country.value = "United States";
        location.province = new TaltaTia.Remote.Types.LocationData.LocationInfo();
        location.province.id = 5128638;
        location.province.value = "New York";
        return location;
    }
}
