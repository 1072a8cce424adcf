using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DataObjects.NET;
using Alrato.Common.CommonService;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;
using Alrato.WinForms.Mapi;
using Alrato.Data.Exceptions;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller that manages "Send E-Mail" view.
	/// </summary>
	public class SendEmailController : ControlControllerBase
	{
		private readonly BackgroundWorker bwSendEmail;
		private long documentId;

		/// <summary>
		/// Initializes a new instance of the <see cref="SendEmailController"/> class.
		/// </summary>
		/// <param name="view">An object running the <see cref="ISendEmailView"/> on whose behalf the controller is operating.</param>
		public SendEmailController(ISendEmailView view) : base(view)
		{
			bwSendEmail = new BackgroundWorker();
			bwSendEmail.DoWork += bwSendEmail_DoWork;
			bwSendEmail.RunWorkerCompleted += bwSendEmail_RunWorkerCompleted;
		}

		/// <summary>
		/// Gets or sets the <see cref="Document.ID"/> to be sent.
		/// </summary>
		/// <value>The document ID.</value>
		public long DocumentId
		{
			get { return documentId; }
			set
			{
				documentId = value;
				// Throws before the view is filled when the document has no customer, so the view
				// is never loaded with half its data.
				Document document = (Document)Session[value];
				if (document.Customer == null)
					throw new CustomerIsNotSetException();
				View.LoadSenderAddresses(Context.CompanyProfile.EmailAddresses);
				View.LoadReceipientAddresses(document.Customer.EmailAddresses);
				LoadTemplate(document.GetDefaultEmailTemplate(document.Customer));
			}
		}

		/// <summary>
		/// Gets the <see cref="ISendEmailView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View" /></value>
		public new ISendEmailView View
		{
			get { return (ISendEmailView) base.View; }
		}

		private void LoadTemplate(EmailTemplate template)
		{
			// Template placeholders are resolved against the document through
			// DocumentReportContext.
			View.Subject = ReportingUtils.Resolve(template.Subject, GetResolveMethod((Document)Session[DocumentId]));
			View.Body = ReportingUtils.Resolve(template.Body, GetResolveMethod((Document)Session[DocumentId]));
		}

		private static ReportingUtils.ResolveFunctionHandler GetResolveMethod(Document document)
		{
			return delegate(Group group, Group indexGroup, Group formattingGroup, string value)
			{
				DocumentReportContext.ResolveDocumentFunctions(document, group.Value, indexGroup, formattingGroup, ref value);
				return value;
			};
		}
		#region ViewEvent Response Methods

		/// <summary>
		/// Called when user presses "OK" button.
		/// </summary>
		public void OnOk()
		{
			string sender = View.Sender;
			EmailMessage email = new EmailMessage
			{
				Sender = Context.CompanyProfile.Name + " <" + sender + ">",
				Subject = View.Subject,
				Recipients = View.Receipient,
				Body = string.Format(@"<html>
<head>
<style type=""text/css"">
body {{
    font-family: Arial, sans-serif;
    font-size: 10pt
}}
</style>
</head>
<body>
{0}
</body>
</html>", View.Body),
				Html = true,
				RequestReadReceipt = View.RequestReadReceipt,
				RequestDeliveryNotifications = View.RequestDeliveryNotifications
			};
			if (View.SendBlindCopyToSender)
				email.BlindCopyTo = sender;

			// The form stays disabled until RunWorkerCompleted, so a second send cannot start
			// while one is running.
			View.UseWaitCursor = true;
			View.Enabled = false;
			bwSendEmail.RunWorkerAsync(email);
		}

		private void bwSendEmail_DoWork(object sender, DoWorkEventArgs e)
		{
			EmailMessage email = (EmailMessage)e.Argument;
			// This runs on a worker thread and so uses its own session; the document is loaded
			// again in it by ID.
			using (Session s = DataContext.GetNewSession())
			{
				Document document = (Document)s[DocumentId];
				// Rendering uses a service of the worker session s, which the document also comes
				// from.
				PerpetuumSoft.Reporting.DOM.Document reportDocument = s.GetService<ReportingService>().RenderDocument(document);
				email.Attachments = new []
				                    	{
				                    		new EmailAttachment
				                    			{
				                    				Data = ReportingUtils.GetPdf(reportDocument),
				                    				FileName = document.Name + ".pdf",
				                    				ContentType = "application/pdf"
				                    			}
				                    	};
				// The message is sent through the online service using the company account's
				// credentials, not through a local mail client.
				OnlineService.Server.SendEmail(
					document.CompanyProfile.FsAccount.GetCredentials(), email);
			}
		}

		private void bwSendEmail_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// The form is re-enabled first, so it is usable again even when an error is reported.
			View.UseWaitCursor = false;
			View.Enabled = true;
			if (e.Error == null)
			{
				FormController.View.DialogResult = DialogResult.OK;
				CloseForm();
			}
			else
			{
				// The error is converted before it reaches the global handler, so online-service
				// failures appear as application exceptions.
				ShellController.BootStrapper.HandleException(this, new ExceptionEventArgs(OnlineService.ConvertException(e.Error)));
			}
		}

		/// <summary>
		/// Called when user presses "Cancel" button.
		/// </summary>
		public void OnCancel()
		{
			FormController.View.DialogResult = DialogResult.Cancel;
			CloseForm();
		}

		#endregion

		/// <summary>
		/// Shows the MAPI client with prepared messages based on <paramref name="document"/>'s <see cref="EmailTemplate"/> and
		/// the <see cref="Document"/>'s exported to PDF file.
		/// </summary>
		/// <param name="document">The document to send by email.</param>
		/// <param name="session">The working session to render the report.</param>
		/// <returns>The result of <c>MailMessage.Send</c>.</returns>
		public static bool ShowDefaultEmailClient(Document document, Session session)
		{
			if (document.Customer == null)
				throw new CustomerIsNotSetException();

			MailMessage message = new MailMessage();
			for (int i = 0; i < document.Customer.EmailAddresses.Count; i++)
			{
				message.AddRecipient(document.Customer.EmailAddresses[i].Name,
				                     document.Customer.EmailAddresses[i].Address);
			}
			message.Subject = ReportingUtils.ConvertToPlainText(
				ReportingUtils.Resolve(document.GetDefaultEmailTemplate(document.Customer).Subject,
				                       GetResolveMethod(document)));
			message.Body = ReportingUtils.ConvertToPlainText(
				ReportingUtils.Resolve(document.GetDefaultEmailTemplate(document.Customer).Body,
				                       GetResolveMethod(document)));
			// A fixed name in the temp folder: a second document with the same name overwrites the
			// file.
			string fileName = Path.Combine(Path.GetTempPath(), document.Name + ".pdf");
			PerpetuumSoft.Reporting.DOM.Document reportDocument = session.GetService<ReportingService>().RenderDocument(document);
			File.WriteAllBytes(fileName, ReportingUtils.GetPdf(reportDocument));
			message.Attach(fileName);
			// Send blocks until the mail client returns, so the file is deleted only after the
			// client has used it.
			bool result = message.Send();
			File.Delete(fileName);
			return result;
		}
	}
}
