/*
 * Declares an empty class that holds no fields or methods.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

public class AmplitudeAnalyticsTypes
{
}
