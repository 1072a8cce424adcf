/*
 * Statistics controller; its View property casts the base view to IStatisticsView.
 */
namespace Alrato.Ff.App.Logic.Statistics {
	public class StatisticsController : ControlControllerBase {
		public StatisticsController(IStatisticsView view)
			: base(view) {
		}

		public IStatisticsView View {
			get { return (IStatisticsView) base.View; }
		}
	}
}
