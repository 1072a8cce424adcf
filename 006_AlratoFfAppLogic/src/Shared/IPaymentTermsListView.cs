/*
 * Payment terms list contract: load a collection, select one PaymentTerms entity, and switch
 * deletion on or off with a bool.
 */
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
	public interface IPaymentTermsListView : IControlView
	{
		void LoadList(DataObjectCollection<PaymentTerms> paymentTerms);
		void SelectPaymentTerms(PaymentTerms paymentTerms);
		void SetAllowDelete(bool allowDelete);
	}
}
