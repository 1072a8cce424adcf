/*
 * Invoice options view contract: it has every document option member of its base and can also load
 * a collection of PaymentTerms.
 */
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface IInvoiceOptionsView : IDocumentOptionsBaseView
    {
		void LoadPaymentTerms(DataObjectCollection<PaymentTerms> paymentTerms);
    }
}
