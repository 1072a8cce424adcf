/*
 * Sales-document item grid. On top of the base item loading, it sets the VAT mode, the VAT groups
 * valid for the document's zone and date, and the currency formats. It also forwards each item
 * selection to an optional calculation controller, which must be attached with
 * SetSalesItemCalculationController.
 */
using DataObjects.NET;
using Alrato.Data;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
    public class SalesItemsController : ItemsController
    {
        private SalesItemCalculationController salesItemCalculationController;

        public SalesItemsController(ISalesItemsView view)
            : base(view)
        {
            
        }

        public new ISalesItemsView View
        {
            get { return (ISalesItemsView) base.View; }
        }

        /// <summary>
        /// The base toolbar update runs first; the selected item is then cast to SalesItem for the
        /// calculation controller, if one is attached.
        /// </summary>
        public override void OnItemSelected()
        {
            base.OnItemSelected();

            if (salesItemCalculationController != null)
                salesItemCalculationController.LoadSalesItem((SalesItem) View.SelectedItem);
        }

        public void SetSalesItemCalculationController(SalesItemCalculationController controller)
        {
            salesItemCalculationController = controller;
        }

        public override void LoadDocument(ItemsDocument itemsDocument)
        {
            base.LoadDocument(itemsDocument);
            // The explicit cast throws for a non-sales document but lets null through, and null
            // then gets NoVat.
            SalesDocument salesDocument = (SalesDocument) itemsDocument;
            View.SetVatMode(salesDocument == null ? VatMode.NoVat : salesDocument.VatMode);
            if (salesDocument != null)
            {
                VatZone zone = salesDocument.VatZone;
                // VAT groups come from the company's country, filtered by the document's zone and
                // date.
                View.LoadVatGroups(
                                   Context.CompanyProfile.Country.VatGroups,
                                   zone,
                                   itemsDocument.Date);

                Currency currency = salesDocument.Currency;
                View.SetCurrencyFormat(currency.FormatString, currency.EditMask, currency.EditMaskDetailed);
            }
        }
    }
}
