/*
 * Interfaces and enums for localization. TranslationFlag is byte-sized, and eLanguageDataFlags
 * uses 1, 2 and 4 so that each member is a separate bit and they can be combined with bitwise OR.
 * ePluralType runs from Zero to Plural as 0 to 5.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    public interface ILanguageSource
    {
        LanguageSourceData SourceData { get; set; }
    }

    public interface ILocalizationParamsManager	 {
		string  GetParameterValue ( string Param );
	}

    public interface IResourceManager_Bundles
    {
        UnityEngine.Object LoadFromBundle(string path, System.Type assetType);
    }

    public enum TranslationFlag : byte
	{
		Normal 			= 1,
		AutoTranslated 	= 2,
    };

    public enum eLanguageDataFlags
    {
        DISABLED		= 1,
        KEEP_LOADED		= 2,
        NOT_LOADED		= 4,
    }

    public enum ePluralType
    {
        Zero,
        One,
        Two,
        Few,
        Many,
        Plural
    }

    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }
}
