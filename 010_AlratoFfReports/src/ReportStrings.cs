/*
 * Fetches report text in the culture of the running report, falling back to English resources and
 * then to a missing-text marker. Resource managers are chosen by culture title and cached per
 * title.
 */
using System.Collections.Generic;
using System.Resources;
using DataObjects.NET;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Reports {

    public static class ReportStrings {

        private readonly static Dictionary<string, ResourceManager> ResourceManagerCache = new Dictionary<string, ResourceManager>();

        /// <summary>
        /// Falls back when the current culture lacks the key: current culture first, then English,
        /// then Strings.StringIsMissingText.
        /// </summary>
        public static string Get(string key) {
            return ResourceManager.GetString(key) 
                ?? ReportStringsEnglish.ResourceManager.GetString(key) 
                ?? Strings.StringIsMissingText;
        }

        public static ResourceManager ResourceManager {
            get {
                string currentCulture;
                // The active report session decides the culture. Without one, the first available
                // domain's default culture is used, and with no domains the title "English" is
                // used.
                if (ReportContext.Current != null)
                    currentCulture = ReportContext.Current.Session.Culture.Title;
                else {
                    if (Domain.AvailableDomains.Length > 0)
                        currentCulture = Domain.AvailableDomains[0].Cultures.DefaultCulture.Title;
                    else
                        currentCulture = "English";
                }

                ResourceManager result;
                // A title such as "German" looks up the type
                // "Alrato.Ff.Reports.ReportStringsGerman". GetType with false returns null rather
                // than throwing, so a missing type caches the English manager under "German".
                if (!ResourceManagerCache.TryGetValue(currentCulture, out result)) {
                    var type = System.Type.GetType("Alrato.Ff.Reports.ReportStrings" + currentCulture, false);
                    result = type != null ? new ResourceManager(type) : ReportStringsEnglish.ResourceManager;                    
                    ResourceManagerCache.Add(currentCulture, result);
                }

                return result;
            }
        }
    }
}
