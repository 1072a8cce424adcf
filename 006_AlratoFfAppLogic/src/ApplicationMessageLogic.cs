using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Win.UltraWinGrid;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.DOM;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic.Properties;
using DataObjects.NET;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core;
using Alrato.Common;
using CommonMessage = Alrato.Common.CommonService.ApplicationMessage;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic {
	/// <summary>
	/// Pulls messages from the online service, shows them as modeless dialogs on the shell's UI
	/// thread and builds the shell's warning line from license and order state.
	/// </summary>
	class ApplicationMessageLogic {
		private readonly ShellController shell;
		private readonly IBootStrapper bootStrapper;
		private readonly IShellView view;

		public ApplicationMessageLogic(ShellController shell) {
			this.shell = shell;
			this.bootStrapper = shell.BootStrapper;
			this.view = shell.View;
		}

		#region Processes messages received from the online service

		/// <summary>
		/// Happens during the background online checks
		/// </summary>
		public void ShowCustomerMessages(Session session) {
			// Collect customer messages for every valid account we have
			foreach (var account in session.GetService<OnlineService>().GetFsAccounts()) {
				var Server = OnlineService.Server;
				var messageData = Server.GetCustomerMessages(account.GetCredentials(), account.LastMessageReceived);
				OnlineService.LinkWrappers(messageData);

				foreach (var item in messageData) {
					// Consider one message at a time and show it

					Alrato.Common.CommonService.CustomerMessageData msg = item;
					FsAccount account1 = account;
					// The callback runs when the dialog closes, so the account's timestamp only
					// moves forward for messages that were closed without snoozing. A snoozed
					// message is fetched again on the next check.
					ShowMessage(msg.Message, snoozed => {
						// Update last received message time
						if (!snoozed && msg.MessageDate > account1.LastMessageReceived) {
							account1.LastMessageReceived = msg.MessageDate;
						}
					});
				}

				// Collect information for warning lines
				shell.HasUnpaidInvoices = false;
				foreach (var companyProfile in account.CompanyProfiles) {
					shell.HasUnpaidInvoices = Server.HasInvoices(account.GetCredentials(), companyProfile.Number, true);
					shell.HasOpenOrders = Server.HasOrders(account.GetCredentials(), companyProfile.Number, true);
					// The template lookup is only made when an order or invoice is open, because
					// the && short-circuits.
					shell.CanOrderLicense = (shell.HasOpenOrders || shell.HasUnpaidInvoices)
						&& Server.GetAvailableLicenseTemplates(account.GetCredentials(), companyProfile.Number, Alrato.Common.CommonService.FsProduct.FastReportCSharp).Length > 0;

					// Warnings are refreshed on the UI thread, and only for the first profile with
					// unpaid invoices or open orders. The remaining profiles of this account are
					// skipped.
					if (shell.HasUnpaidInvoices || shell.HasOpenOrders) {
						view.Invoke(new VoidDelegate(UpdateWarnings));
						break;
					}
				}
			}
		}

		delegate void OnFormClosedHandler(bool snoozed);

		private delegate void ShowMessageHandler(CommonMessage message, OnFormClosedHandler onFormClosed);

		private delegate void VoidDelegate();

		void ShowMessage(CommonMessage message, OnFormClosedHandler onFormClosed) {
			// Make sure that it's showed in main GUI thread
			if (view.InvokeRequired) {
				view.Invoke(new ShowMessageHandler(ShowMessage),message,onFormClosed);
				return;
			}

			// Show the message
			IApplicationMessageView applicationMessageView;
			var dialogView = bootStrapper.CreateViewInWindow(out applicationMessageView);
			var applicationMessageController = applicationMessageView.Controller;
			applicationMessageController.LoadMessage(message);
			dialogView.Text = message.Subject;

			bool snoozed = false;
			// Clicking the "Snooze" link marks the message as snoozed before it closes, so the
			// close callback can tell a snooze from a normal close.
			applicationMessageController.LinkClicked += (sender, e) => {
				if (e.LinkRef=="Snooze") {
					snoozed = true;
					applicationMessageController.OnClose();
				}
			};
			applicationMessageController.Close += (e, i) => {
				// Notify user about closing, so that appropriate actions could be taken
				if (onFormClosed!=null)
					onFormClosed(snoozed);
			};

			dialogView.StartPosition = FormStartPosition.CenterScreen;
			// Shown modeless with the shell as owner, so several messages can be open at once and
			// this call returns immediately.
			dialogView.Show(shell.View);
		}

		/// <summary>
		/// Happens during the background online checks
		/// </summary>
		public void ShowProductMessages() {
			var serverVersion = DataConnectionBase.CurrentVersion;
			var server = OnlineService.Server;

			var messages = server.GetProductMessages(OnlineService.SharedCredentials, serverVersion.Major, serverVersion.Minor, serverVersion.Build, serverVersion.Revision, UserSettings.Default.LastMessageReceived);
			OnlineService.LinkWrappers(messages);

			// One handler is created for each message. It captures that message's date, so closing
			// a product dialog compares and stores the date of the message it shows.
			OnFormClosedHandler onFormClosed = null;

			// Consider one message at a time and show it
			foreach (var item in messages) {
				var productMessage = item;
				var message = productMessage.Message;
				onFormClosed=new OnFormClosedHandler( snoozed => {
															  // Update last received message time
															  if (!snoozed && productMessage.MessageDate>UserSettings.Default.LastMessageReceived) {
																  UserSettings.Default.LastMessageReceived=productMessage.MessageDate;
															  }
														  });
				ShowMessage(message,onFormClosed);
			}
		}

		public void ShowUnpaidInvoices() {
			// Collect unpaid invoices for all users
			foreach (var account in shell.OnlineService.GetFsAccounts()) {
				foreach (var companyProfile in account.CompanyProfiles) {
					var invoices = OnlineService.Server.GetInvoices(account.GetCredentials(), companyProfile.Number, true);
					// All unpaid invoices of one company profile are merged into a single
					// document, giving one print preview per profile.
					if (invoices.Length>0) {
						var reports = new List<PerpetuumSoft.Reporting.DOM.Document>();
						foreach (var invoice in invoices) {
							reports.Add(ReportingUtils.LoadFromString(invoice.Report));
						}

						shell.ShowPrintPreview(ReportingUtils.MergeDocuments(reports));
					}
				}
			}
		}

		#endregion

		#region Shows warning lines

		/// <summary>
		/// Before taking any action, you need to run
		/// 1) ShowCustomerMessages
		/// 2) Fetch unpaid invoices and open orders
		/// </summary>
		public void UpdateWarnings() {
			// Refresh company information
			shell.TryExecTransactionally(delegate {
				string warningMessage = null;
				var currentCompany = shell.Context.CompanyProfile;
				License license;

				// Build license warning
				if (currentCompany == null) {
					warningMessage = Resources.WarningMessageCompanyNotChosen;
				} else if (shell.CanOrderLicense) {
					license = currentCompany.CurrentLicense;
					Exception exception;
					// The company name is stored as formatted text, so markup is stripped before
					// it goes into the message.
					var companyInfo = Infragistics.Win.FormattedLinkLabel.ParsedFormattedTextValue.Parse(currentCompany.Name, Infragistics.Win.FormattedLinkLabel.ParsedFormattedTextValue.ValueType.FormattedText, out exception).GetText(false);
					if (license == null)
						warningMessage = string.Format(Resources.WarningMessageNoValidLicense, companyInfo);
					else if (license.Trial)
						warningMessage = string.Format(Resources.WarningMessageTrialLicenseWillExpire, companyInfo, currentCompany.LicenseExpires.Subtract(DateTime.Today).Days);
					else if (license.ValidTo < DateTime.Today.AddDays(14))
						warningMessage = license.Requesting ? string.Format(Resources.WarningMessageLicenseNotYetRegistered, companyInfo, currentCompany.LicenseExpires.Subtract(DateTime.Today).Days) : string.Format(Resources.WarningMessageLicenseForCompanyExpires, companyInfo, license.ValidTo.Subtract(DateTime.Today).Days);
				}

				// Build invoices warning
				if (shell.HasUnpaidInvoices) {
					// Each extra warning goes on its own line, and the separator is added only
					// when earlier text exists.
					warningMessage += (string.IsNullOrEmpty(warningMessage) ? string.Empty : "\n") + Resources.WarningMessageUnpaidInvoices;
				}

				// Build open orders warning
				if (shell.HasOpenOrders && currentCompany != null) {
					warningMessage += (string.IsNullOrEmpty(warningMessage) ? string.Empty : "\n") + string.Format(Resources.WarningMessageOpenOrders, currentCompany.Number);
				}

				// Finally, set message to the view
				view.SetWarningMessage(string.IsNullOrEmpty(warningMessage) ? warningMessage : "[WarningIcon] " + warningMessage);

			}, true);
		}

		#endregion

		/// <summary>
		/// Each check is isolated, so a failure in customer messages still lets product messages
		/// run. All exceptions are swallowed.
		/// </summary>
		public void OnDoBackgroundOnlineChecks(Session session) {
			try {
				ShowCustomerMessages(session);
			} catch {}

			try {
				ShowProductMessages();
			} catch {}
		}
	}
}
