using System;
using System.Windows.Forms;
using Alrato.Data.Exceptions;
using Alrato.Ff.Core;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller that manages "Unexpected Error Occurred" view.
	/// </summary>
	public class UnhandledExceptionController : ControlControllerBase
	{
		private readonly IBootStrapper bootStrapper;
		private Exception exception;

		/// <summary>
		/// Initializes new instance of <see cref="UnhandledExceptionController"/> class.
		/// </summary>
		/// <param name="view">An object running the <see cref="IUnhandledExceptionView"/> on whose behalf the controller is operating.</param>
		/// <param name="bootStrapper">The boot strapper to use.</param>
		public UnhandledExceptionController(IUnhandledExceptionView view, IBootStrapper bootStrapper) : base(view)
		{
			this.bootStrapper = bootStrapper;
		}

		/// <summary>
		/// Gets the <see cref="IUnhandledExceptionView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View" /></value>
		public new IUnhandledExceptionView View
		{
			get { return (IUnhandledExceptionView)base.View; }
		}

		/// <summary>
		/// Hooks the UI elements and the controller logic up so that changes in one are properly mapped to the other.
		/// </summary>
		protected override void HookupCompanyProfileLogic()
		{
		}

		#region ViewEvent Response Methods

		/// <summary>
		/// Called when user presses on "Send" button.
		/// </summary>
		public void OnSend()
		{
			IReportExceptionView view;
			IControlFormView form = bootStrapper.CreateViewInWindow(out view);
			// The exception is passed on before the dialog is shown, so the report form already
			// holds it when it opens.
			view.Controller.LoadException(exception);
			form.StartPosition = FormStartPosition.CenterScreen;
			// With no shell, the dialog opens without an owner; this form closes once the report
			// dialog has been dismissed.
			form.ShowDialog(ShellController == null ? null : ShellController.View);
			CloseForm();
		}

		#endregion

		/// <summary>
		/// Loads the exception and its message to the view.
		/// </summary>
		/// <param name="args">A <see cref="ExceptionEventArgs"/> that contains the event data.</param>
		public void LoadException(ExceptionEventArgs args)
		{
			exception = args.Exception;
			View.LoadException(args.Exception, args.Message);
		}

		/// <summary>
		/// Called when user closes the form with the exception.
		/// </summary>
		public void OnClose()
		{
			CloseForm();
		}
	}
}
