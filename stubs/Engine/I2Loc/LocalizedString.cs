// Stand-in for I2 Localization: a term that reads as its translation (the term itself when no source translates it); strings convert to and from it.
using System;

namespace I2.Loc
{
    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        internal LocalizedString(string term)
        {
            mTerm = term;
        }

        public static implicit operator string(LocalizedString s)
        {
            return s.ToString();
        }

        public static implicit operator LocalizedString(string term)
        {
            return new LocalizedString(term);
        }

        public override string ToString()
        {
            return LocalizationManager.TextFor(mTerm);
        }
    }
}
