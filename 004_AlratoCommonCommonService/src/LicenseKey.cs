// Licence keys. No key scheme may be made here, so ResolveKey refuses every key: the offline licence
// path then reports an invalid key, as its callers already do.
using System;
using System.Text;
using Alrato.Common.CommonService;

namespace Alrato.Common {

    public static class LicenseKey {
        /// <summary>Refuses every key: returns false with every out value at its default.</summary>
        public static bool ResolveKey(string key, string uniqueIdentifier, bool option, out FsProduct product, out bool isTrial,
                                      out bool isConcurrentUser, out int organisationNumber, out DateTime validFrom, out DateTime validUntil) {
            product = default(FsProduct);
            isTrial = false;
            isConcurrentUser = false;
            organisationNumber = 0;
            validFrom = DateTime.MinValue;
            validUntil = DateTime.MinValue;
            return false;
        }

        /// <summary>The company name as it goes into a licence identifier: its letters and digits, upper case.</summary>
        public static string NormalizeCompanyName(string name) {
            var normalized = new StringBuilder();
            foreach (var c in name)
                if (char.IsLetterOrDigit(c))
                    normalized.Append(char.ToUpperInvariant(c));
            return normalized.ToString();
        }
    }
}
