using System;
using System.Windows.Forms;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller that allow user to send the exception report.
	/// </summary>
	public class ReportExceptionController : ControlControllerBase
	{
		/// <summary>
		/// Stays null until LoadException is called; then the report text ends with an empty string
		/// in its place.
		/// </summary>
		private Exception exception;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportExceptionController"/> class.
		/// </summary>
		/// <param name="view">An object running the <see cref="IReportExceptionView"/> on whose behalf the controller is operating.</param>
		public ReportExceptionController(IReportExceptionView view) : base(view)
		{
		}

		#region Properties

		/// <summary>
		/// Gets the <see cref="IReportExceptionView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View" /></value>
		public new IReportExceptionView View
		{
			get { return (IReportExceptionView) base.View; }
		}

		#endregion

		/// <summary>
		/// Called to report the error.
		/// </summary>
		/// <param name="name">The name of the person submitting a ticket.</param>
		/// <param name="email">The e-mail address of the person submitting a ticket.</param>
		/// <param name="comment">The comment related to the error.</param>
		public void OnSend(string name, string email, string comment)
		{
			try
			{
				Version version = DataConnectionBase.CurrentVersion;
				// The four version parts are sent separately, and the report text is name, e-mail,
				// comment and then the exception text, separated by blank lines.
				OnlineService.Server.RegisterError(
					Common.CommonService.FsProduct.Sandwich,
					version.Major, version.Minor, version.Build, version.Revision,
					string.Format("Name: {0}\nE-Mail: {1}\n\n{2}\n\n{3}",
					              name, email, comment, exception));

				MessageBox.Show(Properties.Resources.ErrorReportedMessage,
				                Properties.Resources.ErrorReportedTitle,
				                MessageBoxButtons.OK, MessageBoxIcon.Information);
				// The form closes only after a successful send, so the user can retry after a
				// failure.
				CloseForm();
			}
			catch
			{
				MessageBox.Show(Properties.Resources.ErrorCouldNotBeReportedMessage,
				                Properties.Resources.ErrorCouldNotBeReportedTitle,
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Called when user cancels exception reporting.
		/// </summary>
		public void OnCancel()
		{
			CloseForm();
		}

		/// <summary>
		/// Loads the specified exception.
		/// </summary>
		/// <param name="ex">The <see cref="Exception"/> to load.</param>
		public void LoadException(Exception ex)
		{
			exception = ex;
		}
	}
}
