/*
 * Host view that activates child control views and toggles their visibility.
 */
namespace Alrato.Ff.App.Logic {
	public interface ICompositeView {
		void Activate(IControlView view);
		bool IsVisible(IControlView view);
		void SetVisible(IControlView view, bool visible);
	}
}
