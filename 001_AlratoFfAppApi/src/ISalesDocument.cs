/*
 * Items document whose lines are sales items, exposing read-only totals before and after cash
 * discount plus its VAT zone and mode.
 */
using System.Collections.Generic;

namespace Alrato.Ff.App.Api
{
    public interface ISalesDocument : IItemsDocument
    {
        // ISalesDocument is a special kind of an ItemsDocument.
        new ISalesItem AppendItem();

        /// <summary>
        /// Hides the base Items with a collection typed as sales items.
        /// </summary>
        new ICollection<ISalesItem> Items { get; }

        decimal NetTotalBeforeDiscount { get; }

        decimal NetTotal { get; }

        decimal GrossTotalBeforeDiscount { get; }

        decimal GrossTotal { get; }

        decimal VatTotal { get; }

        /// <summary>
        /// cash discount.
        /// </summary>
        decimal Discount { get; set; }

        IVatZone VatZone { get;  }

        VatMode VatMode { get; }
    }
}
