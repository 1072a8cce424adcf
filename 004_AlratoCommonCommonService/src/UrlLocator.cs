// Gives the addresses of the online service `Common`. They come from appSettings in the program's
// configuration file; without a setting the unsecured address is the service stand-in on this machine
// (stubs/OnlineService) and there is no secured one.
using System.Configuration;

namespace Alrato.Common.UrlLocator {

    public class UrlLocator {
        /// <summary>appSettings key of the unsecured (http) address.</summary>
        public const string CommonUrlSetting = "CommonServiceUrl";

        /// <summary>appSettings key of the secured (https) address, used before the unsecured one when set.</summary>
        public const string SecuredCommonUrlSetting = "SecuredCommonServiceUrl";

        public const string DefaultCommonUrl = "http://127.0.0.1:8731/Common.asmx";

        public string GetUnsecuredCommonUrl() {
            return ConfigurationManager.AppSettings[CommonUrlSetting] ?? DefaultCommonUrl;
        }

        public string GetSecuredCommonUrl() {
            return ConfigurationManager.AppSettings[SecuredCommonUrlSetting] ?? string.Empty;
        }
    }
}
