// Stand-in for I2 Localization: the Localize component; it puts its term's text (the translation, else the term) into the TMP_Text or Text on its GameObject, with the parameters of a LocalizationParamsManager there.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        internal static readonly List<Localize> Enabled = new List<Localize>();

        public string mTerm = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set
            {
                mTerm = value;
                OnLocalize(true);
            }
        }

        void OnEnable()
        {
            if (!Enabled.Contains(this))
                Enabled.Add(this);
            if (!string.IsNullOrEmpty(mTerm))
                OnLocalize(true);
        }

        void OnDisable()
        {
            Enabled.Remove(this);
        }

        void OnDestroy()
        {
            Enabled.Remove(this);
        }

        internal void OnLocalize(bool Force = false)
        {
            string text = LocalizationManager.TextFor(mTerm) ?? string.Empty;
            var parameters = GetComponent<LocalizationParamsManager>();
            if (parameters != null)
                text = parameters.Apply(text);

            var tmp = GetComponent<TMP_Text>();
            if (tmp != null)
            {
                tmp.text = text;
                return;
            }
            var label = GetComponent<UnityEngine.UI.Text>();
            if (label != null)
                label.text = text;
        }
    }
}
