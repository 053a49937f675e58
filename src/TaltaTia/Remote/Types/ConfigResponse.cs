/*
 * Holds the configuration reply, found under payload.auth as a ConfigResult. That result carries
 * the app ID, the domain, an array of white-label entries and an array of Endpoints records. Each
 * WhiteLabel nests footer links, a theme palette and logo settings.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class ConfigResponse : AbstractResponse
    {
        public ConfigResponsePayload payload;

        [Serializable]
        public class ConfigResponsePayload
        {
            public ConfigResult auth;
        }
    }

    [Serializable]
    public class ConfigResult
    {
        /// <summary>
        /// app and env are arrays, so the caller chooses which element applies.
        /// </summary>
        public WhiteLabel[] app;
        public string appId;
        public string domain;
        public Endpoints[] env;
    }

    [Serializable]
    public class Endpoints
    {
        public string ENDPOINT_SELF;
        public string ENDPOINT_SOLUTIONS;
        public string ENDPOINT_DASHBOARD;
        public string ENDPOINT_DASHBOARD2;
        public string ENDPOINT_FILE;
        public string ENDPOINT_FILE2;
        public string ENDPOINT_NORSAVEX;
        public string ENDPOINT_AUTH;
        public string ENDPOINT_ACCOUNT;
        public string ENDPOINT_BELRAREL;
        public string ENDPOINT_QUEUE;
        public string ENDPOINT_EMAIL;
        public string ENDPOINT_CSRF;
        public string ENDPOINT_HUBSPOT;
        public string ENDPOINT_GATEWAY;
        public string ENDPOINT_MONOLITH;
        public string ENDPOINT_PROJECT;
        public string ENDPOINT_QUOTATION;
        public string ENDPOINT_QUOTATION2;
        public string ENDPOINT_LIST;
        public string ENDPOINT_SOAP_TRANSLATION;
        public string ENDPOINT_SPEC;
        public string ENDPOINT_ROOM;
        public string ENDPOINT_PRODUCT;
        public string ENDPOINT_XREF;
        public string ENDPOINT_XREF2;
        public string ENDPOINT_CURRENCY;
        public string ENDPOINT_NOTE2;
        public string ENDPOINT_NOTIFICATION;
        public string ENDPOINT_PRINT;
        public string ENDPOINT_PRINT2;
        public string ENDPOINT_TASK;
        public string ENDPOINT_AUTH2;
        public string ENDPOINT_ACCOUNT2;
        public string ENDPOINT_LOCATION;
        public string ENDPOINT_LOCATION2;
        public string ENDPOINT_IMAGE2;
        public string ENDPOINT_PIM;
        public string ENDPOINT_PACKAGE;
        public string ENDPOINT_PRODUCT2;
        public string ENDPOINT_PROJECT2;
        public string ENDPOINT_SPEC2;
        public string ENDPOINT_LIST2;
        public string ENDPOINT_TASK2;
        public string ENDPOINT_QUICKTEXT;
        public string ENDPOINT_UI_DASHBOARD;
        public string ENDPOINT_UI_SPEC_TOOL;
        public string ENDPOINT_UI_QUOTE_TOOL;
        public string ENDPOINT_UI_DORRATEC;
        public string ENDPOINT_UI_PROJECT_TRACKER;
    }

    [Serializable]
    public class WhiteLabel
    {
        public string footerCopyright;
        public string footerHomeLink;
        public string footerPrivacyLink;
        public string footerTermsLink;
        public WhiteLabelTheme theme;
        public ThemeImage logoProps;
        /// <summary>
        /// titleProps is a plain string, while logoProps is a structured ThemeImage.
        /// </summary>
        public string titleProps;
    }

    [Serializable]
    public class WhiteLabelTheme
    {
        public ColorPaletteResult palette;
    }

    [Serializable]
    public class ColorPaletteResult
    {
        /// <summary>
        /// JObject keeps each palette group as free-form JSON, so any keys the server sends are
        /// kept. Only a Newtonsoft.Json deserializer fills these fields, since JsonUtility does not
        /// handle JObject.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject common;
        public Newtonsoft.Json.Linq.JObject primary;
        public Newtonsoft.Json.Linq.JObject secondary;
        public Newtonsoft.Json.Linq.JObject text;
        public Newtonsoft.Json.Linq.JObject surface;
        public Newtonsoft.Json.Linq.JObject primaryText;
        public Newtonsoft.Json.Linq.JObject secondaryText;
        public Newtonsoft.Json.Linq.JObject dorratec;
    }

    [Serializable]
    public class ThemeImage
    {
        /// <summary>
        /// cover and fromService are booleans; src and srcWhite hold image references as strings.
        /// </summary>
        public bool cover;
        public bool fromService;
        public string src;
        public string srcWhite;
    }
}
