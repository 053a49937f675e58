// Stand-in for I2 Localization: the parameters of a Localize on the same GameObject; a value replaces {[name]} in the shown text.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LocalizationParamsManager : MonoBehaviour
    {
        readonly Dictionary<string, string> m_Params = new Dictionary<string, string>();

        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            m_Params[ParamName] = ParamValue;
            if (!localize)
                return;
            var localizer = GetComponent<Localize>();
            if (localizer != null)
                localizer.OnLocalize(true);
        }

        internal string Apply(string text)
        {
            foreach (var pair in m_Params)
            {
                string value = pair.Value ?? string.Empty;
                text = text.Replace("{[" + pair.Key + "]}", value);
            }
            return text;
        }
    }
}
