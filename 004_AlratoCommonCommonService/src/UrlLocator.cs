// Gives the addresses of the online service `Common`. They come from appSettings in the program's
// configuration file; without a setting the unsecured address is the service stand-in on this machine
// (stubs/OnlineService), and without a secured setting the secured address is the unsecured one (Mono's
// proxy refuses an empty address, and the stand-in has no https).
using System.Configuration;

namespace Alrato.Common.UrlLocator {

    public class UrlLocator {
        /// <summary>appSettings key of the unsecured (http) address.</summary>
        public const string CommonUrlSetting = "CommonServiceUrl";

        /// <summary>appSettings key of the secured (https) address, used before the unsecured one when set.</summary>
        public const string SecuredCommonUrlSetting = "SecuredCommonServiceUrl";

        public const string DefaultCommonUrl = "http://127.0.0.1:8731/Common.asmx";

        public string GetUnsecuredCommonUrl() {
            return Setting(CommonUrlSetting) ?? DefaultCommonUrl;
        }

        public string GetSecuredCommonUrl() {
            return Setting(SecuredCommonUrlSetting) ?? GetUnsecuredCommonUrl();
        }

        /// <summary>
        /// The setting read from the configuration file itself. Under Mono, in an AppDomain of its own (a test
        /// runner's), creating the first web-service proxy puts System.Web's configuration in place, and
        /// ConfigurationManager.AppSettings then no longer sees this file.
        /// </summary>
        private static string Setting(string key) {
            var setting = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key];
            return setting == null ? null : setting.Value;
        }
    }
}
