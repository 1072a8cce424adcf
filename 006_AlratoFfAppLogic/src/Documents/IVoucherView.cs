/*
 * Base view contract for vouchers: it binds to a voucher and takes a query navigator, a customer
 * chooser, an enabled state and info bar text.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Data.Query;
	using Alrato.Ff.App.Logic.Shared;
	using Alrato.Ff.Core.Entities;

	public interface IVoucherView : IControlView
	{
		void SetNavigator(IQueryNavigator navigator);
		void SetDataBinding(Voucher voucher);
		void SetEnabled(bool enabled);
		CustomerChooserController CustomerChooser { get; }
		VoucherController Controller { get; }
		void SetInfoBar(string encodedText);
	}
}
