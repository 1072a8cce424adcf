/*
 * Contract for the startup object. It exposes the shell view, the argument strings and the plugin
 * bridge. It runs the application, raises Initialize, and reports exceptions and error messages.
 * It also creates views, views hosted in a window, and wizard windows from a view type and
 * parameters.
 */
using System;
using System.Windows.Forms;
using static DataObjects.NET.Session;
using Alrato.Data.Exceptions;
using Alrato.Ff.App.Logic.PluginModel;

namespace Alrato.Ff.App.Logic {
	public interface IBootStrapper {
		IShellView Shell { get; }
		bool BackupDatabase { get; set; }
		string[] Arguments { get; }
		PluginBridge PluginBridge { get; }

		event EventHandler Initialize;

		void Run();
		void HandleException(object sender, ExceptionEventArgs e);
		void ShowErrorMessage(string msg, MessageBoxIcon icon);

		IView CreateView(Type viewType, params object[] parameters);
		TView CreateView<TView>(params object[] parameters) where TView : class, IView;
		/// <summary>
		/// Returns the hosting window and hands the new view back through the out parameter.
		/// </summary>
		IControlFormView CreateViewInWindow<TView>(out TView view, params object[] parameters) where TView : class, IControlView;
		IControlFormView CreateWizardWindow<TController>(out IWizardView wizardView, out TController wizardController, params object[] parameters) where TController : WizardController;
	}
}
