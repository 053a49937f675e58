/*
 * Holds the validation reply under payload.spec. Scores, failures, order and passes stay as raw
 * JObject, and missing categories come typed. GetFailedLog turns the failed object into FailedLog
 * records through Newtonsoft.Json, with errors suppressed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using DORRATEC.NetworkService;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class DrawingValidateResponse : AbstractResponse
    {
        public DrawingValidateResponsePayload payload;

        [Serializable]
        public class DrawingValidateResponsePayload
        {
            public DrawingSpecValidateResponse spec;
        }
    }

    [Serializable]
    public class DrawingSpecValidateResponse
    {
        public JObject scores;
        public JObject failed;
        public MissingResponse [] missing;
        public JObject order;
        public JObject passed;
        public JObject selfFailed;
        
        public FailedLog[] GetFailedLog()
        {
            var failedLogs = new List<FailedLog>();
            // A null or empty failed object yields an empty array, never null.
            if (failed == null || failed.Count == 0)
            {
                Debug.Log("No failed log to deserialize");
                return failedLogs.ToArray();
            }

            var settings = new JsonSerializerSettings()
            {
                Error = HandleDeserializationError,
                NullValueHandling = NullValueHandling.Ignore
            };

            // The outer Children gives the properties of failed, and the inner Children gives each
            // property's value. So {"a":{...},"b":{...}} yields two FailedLog entries.
            foreach (var item in failed.Children().Children())
            {
                // Each value is serialized to text and read back as a FailedLog.
                // NullValueHandling.Ignore skips JSON nulls, so those members keep their defaults.
                // A value that is itself null deserializes to null and is still added.
                var failedLog = JsonConvert.DeserializeObject<FailedLog>(JsonConvert.SerializeObject(item), settings);
                failedLogs.Add(failedLog);
                
            }
            return failedLogs.ToArray();
        }

        /// <summary>
        /// Marks every error as handled, so Newtonsoft keeps going and the failing member stays at
        /// its default; the message is not logged.
        /// </summary>
        void HandleDeserializationError(System.Object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
        {
            var currentError = errorArgs.ErrorContext.Error.Message;            
            errorArgs.ErrorContext.Handled = true;
        }
    }


    [Serializable]
    public class FailedLog
    {
        public string error;
        public Rule rule;
        
        [Serializable]
        public class Rule
        {
            public string expr;
            public string hash;
            public string uuid;
            public string description;
            public long weight;
            public long ordinal;
        }
    }

    [Serializable]
    public class MissingResponse
    {
        public DrawingValidateMissingCategoryResponse category;
        public SearchFilters filters;
    }

    [Serializable]
    public class DrawingValidateMissingCategoryResponse
    {
        public long id;
        public string name;
    }
}
