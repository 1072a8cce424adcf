/*
 * Adds document-level behaviour on top of the voucher controller. Each time an object loads, it
 * pushes the messages, status, number, lock state and address into the view. It handles toolbar
 * keys for preview, print, PDF export, e-mail, copying, opening related documents and running
 * plugin actions. Creating or copying a document first asks the user for a number series in a
 * modal dialog, and a null result cancels the step. After printing, previewing or exporting,
 * SetStatusToSent offers to move a Draft document to Sent. Subclasses supply the caption,
 * number-series usage and application context that these paths read.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using static DataObjects.NET.Session;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.PluginModel;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;
using Alrato.Ff.Reports;
using Alrato.Ff.Sql;

namespace Alrato.Ff.App.Logic.Documents
{
	public abstract class DocumentController : VoucherController
	{
		protected DocumentController(IDocumentView view) : base(view)
		{
		}


		public IDocumentView View
		{
			get { return (IDocumentView) base.View; }
		}

		public new Document SelectedObject
		{
			get { return (Document) base.SelectedObject; }
			set { base.SelectedObject = value; }
		}

		public abstract string NewObjectCaption { get; }
		public abstract NumberSeriesType NumberSeriesUsage { get; }
		protected abstract Alrato.Ff.App.Api.ApplicationContext CurrentApplicationContext { get; }
		
		/// <summary>
		/// Gives the chooser the customer's addresses, or null when there is no document or no
		/// customer. It also passes the document's current address and UseAddress as the callback
		/// for the user's pick.
		/// </summary>
		private void LoadAddress()
		{
			Document document = SelectedObject;
			Address address = document == null ? null : document.Address;
			View.AddressChooser.Load(document == null || document.Customer == null ? null : document.Customer.Addresses, address,
				UseAddress);
		}

		/// <summary>
		/// Stores address.GetSnapshot() on the document rather than the chosen address. The
		/// customer's billing address is filled only when it is empty, so an existing one is kept.
		/// </summary>
		private void UseAddress(Address address)
		{
			Document document = SelectedObject;
			if (document != null)
			{
				document.Address = address.GetSnapshot();
				if (document.Customer != null && document.Customer.BillingAddress == null)
				{
					document.Customer.BillingAddress = address;
				}
			}
		}

		protected override void OnLoadObject(DataObjects.NET.DataObject obj)
		{
			// The base call runs first so voucher-level binding and the info bar are set before
			// the document parts are loaded.
			base.OnLoadObject(obj);
			var document = (Document) obj;
			View.Messages.LoadDocument(document);
			View.SetStatus(obj == null ? Alrato.Ff.Core.Entities.DocumentStatus.Draft : document.Status);
			View.SetNumber(obj == null ? default(int?) : document.Number);
			// A null object is shown as locked, together with Draft status and no number.
			View.SetLocked(document == null || document.IsLocked);
			LoadAddress();
		}

		public override void OnToolClick(string key)
		{
			// The base handles its own keys first. Keys that match no case here still reach the
			// prefix checks below.
			base.OnToolClick(key);

			string tempKey = key;
			switch (tempKey)
			{
				case "PrintPreview":
					ShowPrintPreview();
					break;
				case "Print":
					Print();
					break;
				case "ExportToPdf":
					string filePath;
					// ExportPdf returns the chosen path through its out parameter. If no document
					// is selected or the user cancels, nothing is rendered or written.
					if (SelectedObject != null && View.ExportPdf(SelectedObject.Name, out filePath))
					{
						Document document = SelectedObject;

						PerpetuumSoft.Reporting.DOM.Document report = Session.GetService<ReportingService>().RenderDocument(document);
						File.WriteAllBytes(filePath, ReportingUtils.GetPdf(report));

						// If Process.Start throws Win32Exception, for example when no program is
						// registered for the file, it is ignored and the export still leads to the
						// status prompt.
						try
						{
							//start pdf viewer only if right software was installed
							var processInfo = new ProcessStartInfo(filePath);
							processInfo.UseShellExecute = true;
							Process.Start(processInfo);
						}
						catch (Win32Exception)
						{
						}
						SetStatusToSent(SelectedObject);
					}

					break;
				case "SendPdfEmail":
					// When the MAPI client is preferred, any exception from it shows a Yes/No
					// message, and Yes falls back to the server send.
					if (UserSettings.Default.UseMapiClientForEmails)
					{
						try
						{
							bool sendSuccessful = SendEmailController.ShowDefaultEmailClient(SelectedObject, Session);
						    if (sendSuccessful)
						    {
						        SetStatusToSent(SelectedObject);
						    }
						}
						catch (Exception)
						{
						    DialogResult result = MessageBox.Show(Strings.MapiClientNotFoundMessage,
						                             Strings.MapiClientNotFoundTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
						    if (result == DialogResult.Yes)
						    {
						        SendEmailUsingGalsarixServer();
						    }
						}
					}
					else
					{
						SendEmailUsingGalsarixServer();
					}
					
					break;
				case "CopyDocument":
					// A cancelled series dialog returns null, so no copy is opened.
					NumberSeries numberSeries = GetNumberSeries(NumberSeriesUsage, NewObjectCaption);
					if (numberSeries!=null)
					{
						ShellController.OpenVoucher(SelectedObject.Copy(numberSeries, false));	
					}
					
					break;
			}
			
			// The key carries a session ID, for example "RelatedDocument_42" opens Session[42] as
			// a voucher.
			if (key.StartsWith("RelatedDocument_"))
			{
				ShellController.OpenVoucher((Voucher) (Session[long.Parse(key.Split('_')[1])]));
				return;
			}

			if (key.StartsWith("Action_"))
			{
				// The part after "Action_" must be a GUID string, or the Guid constructor throws.
				var id = new Guid(key.Split('_')[1]);
				var pluginBridge = ShellController.BootStrapper.PluginBridge;
				IAction action;

				if (pluginBridge.Actions.TryGet(id, out action, true))
				{
					PluginModel.EntityWrapperContext wrapper = pluginBridge.CreateEntityWrapperContext();
					IDocument doc = wrapper.Get<IDocument>(SelectedObject);
					IItem item = null;

					// A selected item is passed only from items-document controllers; otherwise
					// the action gets null.
					if (this is ItemsDocumentController)
					{
						item = wrapper.Get<IItem>(((ItemsDocumentController)this).View.Items.View.SelectedItem);
					}

					action.Run(new DefaultActionRunArguments(CurrentApplicationContext, new[] { doc }, item));
				}
			}
		}

		/// <summary>
		/// Opens the send-mail view modally for the selected document's ID. Only on OK does it ask
		/// about keeping the draft, and No sets Sent. Unlike SetStatusToSent, this asks without
		/// checking the current status.
		/// </summary>
		private void SendEmailUsingGalsarixServer()
		{
		    ISendEmailView mailView;
		    IControlFormView window =
		        ShellController.BootStrapper.CreateViewInWindow(out mailView);

		    mailView.Controller.DocumentId = SelectedObject.ID;

		    if (window.ShowDialog(View) == DialogResult.OK)
		    {
		        var dr = MessageBox.Show(View, Strings.KeepDocumentAsDraftMessage,
                                    Strings.KeepDocumentAsDraftHeader, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
		        if (dr == DialogResult.No)
		        {
		            SelectedObject.SetStatus(Alrato.Ff.Core.Entities.DocumentStatus.Sent);
		        }

		        MessageBox.Show(View, Resources.SendEmailSuccess, ShellController.View.Text, MessageBoxButtons.OK,
		                        MessageBoxIcon.Information);
		    }

		}

		/// <summary>
		/// Nothing is printed unless the print dialog is confirmed. The status prompt then runs
		/// inside a transaction.
		/// </summary>
		public void Print()
		{
		    PrinterSettings printerSettings;
		    if (ShellController.ShowPrintDialog(out printerSettings))
		    {
		        Document document = SelectedObject;
		        ReportingUtils.PrintDocument(Session.GetService<ReportingService>().RenderDocument(document), printerSettings);
		        ExecTransactionally(delegate { SetStatusToSent(document); });
		    }
		}

		/// <summary>
		/// The Sent prompt is deferred until the preview reports Printed or Exported. It uses the
		/// document captured here, not whatever is selected when the event fires.
		/// </summary>
		public virtual void ShowPrintPreview()
		{
			Document document = SelectedObject;
			PerpetuumSoft.Reporting.DOM.Document report = Session.GetService<ReportingService>().RenderDocument(document);
			PrintPreviewController controller = ShellController.ShowPrintPreview(report, document.Name);
			controller.Printed += delegate
			{
				SetStatusToSent(document);
			};

			controller.Exported += delegate
			{
				SetStatusToSent(document);
			};
		}

		/// <summary>
		/// Only Draft documents prompt. The default button is Yes, which keeps the draft, and
		/// answering No sets the status to Sent.
		/// </summary>
		private static void SetStatusToSent(Document document)
		{
			if (document.Status == Alrato.Ff.Core.Entities.DocumentStatus.Draft)
			{
				var dr = MessageBox.Show(Strings.KeepDocumentAsDraftMessage,
                                    Strings.KeepDocumentAsDraftHeader, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				if (dr == DialogResult.No)
				{
                    document.SetStatus(Alrato.Ff.Core.Entities.DocumentStatus.Sent);
				}
			}
		}

		/// <summary>
		/// Called when [customer changed].
		/// </summary>
		/// <param name="customer">The customer.</param>
		protected override void OnCustomerSet(Customer customer)
		{
			base.OnCustomerSet(customer);
			// Assigns the customer to the document and then reloads the address chooser from the
			// new customer's addresses.
			Document document = SelectedObject;
			if (document != null)
			{
				document.Customer = customer;
			}

			LoadAddress();
		}

		/// <summary>
		/// Returns at once when the status is unchanged. If the user declines or the transaction
		/// fails, the view is reset to the document's actual status.
		/// </summary>
		public void SetStatus(Alrato.Ff.Core.Entities.DocumentStatus status)
		{
			Document document = SelectedObject;
			if (document != null && status != document.Status)
			{
				DialogResult dr = MessageBox.Show(View, Resources.SetStatusWarningText,
				                                  Resources.SetStatusWarningTitle, MessageBoxButtons.YesNo,
				                                  MessageBoxIcon.Question);

				if (dr == DialogResult.Yes)
				{
					var operation = new TransactionalOperation(delegate { document.SetStatus(status); });
					// A true result means the change was applied, so the view already matches and
					// the reset below is skipped.
					if (TryExecTransactionally(operation, true))
					{
						return;
					}
				}

				View.SetStatus(document.Status);
			}
		}

		protected override string VoucherLockedInfoBarContent()
		{
			// A closing entry takes precedence. Otherwise the message names the current status
			// alias and the Draft alias.
			var accountEntry = SelectedObject as IAccountEntry;
			if (accountEntry != null && accountEntry.ClosingEntry != null)
			{
				return string.Format(Resources.DocumentLockedBecuaseOfClosingEntry, SelectedObject, accountEntry.ClosingEntry);
			}

			return string.Format(Resources.DocumentLockedBecauseOfStatus, SelectedObject, Alrato.Data.Settings.GetEnumAlias(SelectedObject.Status), Alrato.Data.Settings.GetEnumAlias(Alrato.Ff.Core.Entities.DocumentStatus.Draft));
		}

		public void GotoNumber(int number)
		{
			// The lookup is limited to the current company profile and this controller's object
			// type. An unknown number leaves the selection unchanged.
			Document doc = Lookup.Document(Context.CompanyProfile, ObjectType, number);
			if (doc != null)
			{
				SelectedObject = doc;
			}
		}


		protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
		{
			// The lists are loaded before the base override selects a default or last document, so
			// they exist when that document is bound.
			View.LoadCountryRelatedLists(companyProfile.Country);
			View.LoadCompanyProfileRelatedLists(companyProfile);
			base.OnLoadCompanyProfile(companyProfile);
		}

		public override DataObjects.NET.DataObject CreateObject()
		{
			// Returns null when the series dialog is cancelled, so no object is created.
			NumberSeries numberSeries = GetNumberSeries(NumberSeriesUsage, NewObjectCaption);
			return numberSeries != null
			       	? Session.CreateObject(ObjectType, Context.CompanyProfile, numberSeries)
			       	: null;
		}

		protected NumberSeries GetNumberSeries(NumberSeriesType usage,
			string caption)
		{
			NumberSeries numberSeries = null;

			INewDocumentView view;
			// ShowDialog blocks until the window closes. Only the Ok event sets the series, so any
			// other way of closing returns null.
			IControlFormView window = 
				ShellController.BootStrapper.CreateViewInWindow(out view);
			view.Controller.Load(usage, caption);
			view.Controller.Ok += delegate(NumberSeries serie)
				{
					numberSeries = serie;
				};
			window.ShowDialog(ShellController.View);
			return numberSeries;
		}

		public override void OnVisibleChanged(EventArgs e)
		{
			// Re-runs the navigator query each time the view becomes visible, but only on SQL
			// connections.
			if (View.Visible && DataContext.DataConnection is SqlDataConnection)
			{
				Navigator.RunQuery();
			}
			base.OnVisibleChanged(e);
		}

		public override void OnFirstTimeVisible()
		{
			foreach (var action in ShellController.BootStrapper.PluginBridge.Actions.All)
			{
				// The bitwise test registers an action if its SupportedContext shares at least one
				// flag with this controller's context.
				if ((action.SupportedContext & CurrentApplicationContext) != 0)
				{
					View.RegisterAction(action);
				}
			}
			base.OnFirstTimeVisible();
		}

	}
}
