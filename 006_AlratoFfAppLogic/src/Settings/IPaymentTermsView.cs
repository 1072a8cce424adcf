/*
 * View contract that pairs a payment terms list controller with an editor controller.
 */
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
	public interface IPaymentTermsView : IControlView
	{
		PaymentTermsListController List { get; }
		EditPaymentTermsController Editor { get; }
	}
}
