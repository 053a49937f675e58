/*
 * Maps an external configuration with six fixed environment keys, each an EnvConfig.
 * ExternalConfigSaveResult pairs one such config with a name and a last-opened date string.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class ExternalConfigResponse
    {
        public EnvConfig dev;
        public EnvConfig staging;
        public EnvConfig uat;
        public EnvConfig hotfix;
        public EnvConfig beta;
        public EnvConfig prod;
    }

    [Serializable]
    public class EnvConfig
    {
        /// <summary>
        /// The capitalized field names must match the JSON keys exactly to be filled.
        /// </summary>
        public String Version;
        public String StandaloneInstallerDownloadLink;

        /// <summary>
        /// Each entry in links repeats StandaloneInstallerDownloadLink and DORRATECWebDomain and adds
        /// SpecWebDomain.
        /// </summary>
        public ConfigLinks[] links;

        public String DORRATECWebDomain;
        public String AuthenticationEndpointUrl;
        
        [Serializable]
        public class ConfigLinks
        {
            public String StandaloneInstallerDownloadLink;
            public String DORRATECWebDomain;
            public String SpecWebDomain;
        }
    }
    

    
    [Serializable]
    public class ExternalConfigSaveResult
    {
        public String name;
        public String lastOpenedDate;
        /// <summary>
        /// This holds a single EnvConfig, not the full set of six environments.
        /// </summary>
        public EnvConfig config;
    }
}
