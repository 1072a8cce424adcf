/*
 * Optional number and date bounds passed to voucher and document lookups.
 */
using System;

namespace Alrato.Ff.App.Api
{
    public class VoucherLookupCriterias
    {
        public int? MinimumNumber { get; set; }
        public int? MaximumNumber { get; set; }

        public DateTime? MinimumDate { get; set; }
        public DateTime? MaximumDate { get; set; }
    }
}
