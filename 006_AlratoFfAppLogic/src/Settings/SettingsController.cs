using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings {
	public class SettingsController : ControlControllerBase {
		#region Public/Protected Methods

		/// <summary>
		/// Creates a new instance of <see cref="SettingsController"/>
		/// </summary>
		/// <param name="view">The view used for the <see cref="SettingsController"/>.</param>
		public SettingsController(ISettingsView view)
			: base(view) { }

		#endregion Public/Protected Methods
		#region Public Properties

		/// <summary>
		/// Gets the view used by this controller.
		/// </summary>
		new public ISettingsView View {
			get { return (ISettingsView) base.View; }
		}

		#endregion Public Properties
		#region Private/Internal Methods

		/// <summary>
		/// Activates the view used to manage email templates.
		/// </summary>
		public void ActivateEmailTemplatesView() {
			// The settings screen is shown first so the tab activation below applies to a visible
			// view.
			ShellController.ShowSettings();
			View.Activate(View.General.View);
			// The General tab must be active before its inner e-mail template view can be chosen.
			View.General.View.ActivateEmailTemplatesView();
		}

		/// <summary>
		/// Activates the view used to manage document layouts.
		/// </summary>
		public void ActivateLayoutsView() {
			ShellController.ShowSettings();
			View.Activate(View.DocumentLayout.View);
		}

		#endregion Private/Internal Methods
	}
}
