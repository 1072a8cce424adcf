/*
 * Form view hosting one control view, optionally fixed in size.
 */
namespace Alrato.Ff.App.Logic {
	public interface IControlFormView : IFormView {
		IControlView Control { get; }
		bool FixedSize { get; set; }
	}
}
