/*
 * Editor contract that binds one PaymentTerms entity and accepts template functions registered by
 * name and caption.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
	public interface IEditPaymentTermsView : IControlView
	{
		void SetDataBinding(PaymentTerms paymentTerms);
		void RegisterTemplateFunction(string functionName, string caption);
	}
}
