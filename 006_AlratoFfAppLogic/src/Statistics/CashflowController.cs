/*
 * Cashflow controller; its View property casts the base view to ICashflowView.
 */
namespace Alrato.Ff.App.Logic.Statistics {
	public class CashflowController : ControlControllerBase {
		public CashflowController(ICashflowView view)
			: base(view) {
		}

		public ICashflowView View {
			get { return (ICashflowView) base.View; }
		}
	}
}
