/*
 * Runs the license registration wizard. Online, it makes sure the company profile has a valid
 * online account, lists license templates, collects billing and payment details, asks for
 * confirmation and requests the license; offline, it registers a license key. Each step swaps the
 * current view and re-registers the back, next, finish and cancel handlers of the WizardController
 * base, so those handlers define the allowed moves. Views are created on first access. Online
 * calls that change data run through TryExecTransactionally, and the wizard continues only when
 * they succeed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Common;
using Alrato.Common.Exceptions;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.App.Logic;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Registration
{
	public class RegisterNewLicenseController : WizardController
	{
		/// <summary>
		/// Backing fields for the step views; the properties below fill them on first access.
		/// </summary>
		private IRegisterOfflineLicenseView registerOfflineView;
		private IRegisterNewLicenseWelcomeView welcomeView;
		private IRegisterLicenseAvailableTemplatesView availableTemplatesView;
		private IRegisterLicensePaymentView paymentView;
		private IUserAccountLoginView logInView;
		private IRegisterNewLicenseConfirmView confirmView;

		public RegisterNewLicenseController(IWizardView view)
			: base(view)
		{
		}

		private IRegisterNewLicenseWelcomeView WelcomeView
		{
			get { return GetView(ref welcomeView); }
		}

		private IRegisterOfflineLicenseView RegisterOfflineView
		{
			get { return GetView(ref registerOfflineView); }
		}

		private IRegisterLicenseAvailableTemplatesView AvailableTemplatesView
		{
			get { return GetView(ref availableTemplatesView); }
		}

		private IRegisterLicensePaymentView PaymentView
		{
			get { return GetView(ref paymentView); }
		}

		private IUserAccountLoginView LogInView
		{
			get { return GetView(ref logInView); }
		}

		private IRegisterNewLicenseConfirmView ConfirmView
		{
			// The ConfirmedChanged subscription is made only when the confirm view is created, so
			// it is wired once.
			get { return GetView(ref confirmView,view => view.ConfirmedChanged += ConfirmView_OnConfirmedChanged); }
		}

		public override void OnLoad(EventArgs e)
		{
			// Decides the first step before the base load runs: the login view when the account
			// needs it, otherwise the templates.
			InitiateOnline();
			base.OnLoad(e);
		}

		public void ActivateWelcomeView()
		{
			CurrentView = WelcomeView;

			RegisterBackHandler(null);
			// Next from the welcome view reruns the online account check.
			RegisterNextHandler(new ClickHandler(InitiateOnline));
			RegisterFinishHandler(null);
			RegisterCancelHandler();
		}

		private void InitiateOnline()
		{
			CompanyProfile profile = Context.CompanyProfile;

			// With no online account or invalid credentials, the account email is fetched with the
			// shared credentials and the profile number, a password-forgotten request is sent for
			// it, and the login view opens at step two.
			if (profile.FsAccount == null || !profile.FsAccount.AreCredentialsValid())
			{
				LogInView.Email = OnlineService.Server.GetCompanyProfileEmailAccount(OnlineService.SharedCredentials, profile.Number);
				OnlineService.PasswordForgotten(LogInView.Email);
				LogInView.Step2 = true;
				ActivateLogInView();
			}
			else
				OnLoggedIn();
		}

		private void OnLoggedIn()
		{
			// Loading the list for the profile both fills the view and decides the path: with no
			// templates the user is warned and the wizard closes.
			if (AvailableTemplatesView.List.Load(Context.CompanyProfile).Count > 0)
				ActivateAvailableTemplatesView();
			else
			{
				MessageBox.Show(View, Properties.Resources.NoLicenseTemplatesAvailableMessage, ShellController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				CloseForm();
			}
		}

		private void ActivateLogInView()
		{
			CurrentView = LogInView;

			RegisterBackHandler(new ClickHandler(ActivateWelcomeView));
			RegisterNextHandler(new ClickHandler(LogInView_Next));
			RegisterFinishHandler(null);
			RegisterCancelHandler();
		}

		private void LogInView_Next()
		{
			// A missing password only shows a warning; otherwise sign-in runs transactionally, the
			// account is stored on the profile, and the wizard moves on only if that succeeds.
			if (string.IsNullOrEmpty(LogInView.Password))
				MessageBox.Show(View, Properties.Resources.UserAccountLogin_PasswordMissing, ShellController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else if (TryExecTransactionally(() =>
			{
				Context.CompanyProfile.FsAccount = OnlineService.SignIn(LogInView.Email, LogInView.Password);
			}))
				OnLoggedIn();
		}

		private void ActivateAvailableTemplatesView()
		{
			CurrentView = AvailableTemplatesView;

			// No back handler, so the user cannot return from the templates to the login step.
			RegisterBackHandler(null);
			RegisterNextHandler(new ClickHandler(ActivatePaymentView));
			RegisterFinishHandler(null);
			RegisterCancelHandler();
		}

		private void ActivatePaymentView()
		{
			CurrentView = PaymentView;

			RegisterBackHandler(new ClickHandler(ActivateAvailableTemplatesView));
			RegisterNextHandler(new ClickHandler(PaymentView_Next));
			RegisterFinishHandler(null);
			RegisterCancelHandler();
		}

		private void PaymentView_Next()
		{
			// Company, first address line, postal code and city are always required; with direct
			// debit, the account holder, number, bank name and bank code are required too. The
			// first operand reads PaymentView, so the paymentView field read later is already
			// created. A non-empty VAT number must then be accepted by the server before the
			// confirm step opens.
			if (string.IsNullOrEmpty(PaymentView.BillingCompany) ||
				string.IsNullOrEmpty(PaymentView.BillingAddress1) ||
				string.IsNullOrEmpty(PaymentView.BillingPostalCode) ||
				string.IsNullOrEmpty(PaymentView.BillingCity) ||
				(paymentView.UseDirectDebit && (
					string.IsNullOrEmpty(PaymentView.AccountHolder) ||
					string.IsNullOrEmpty(PaymentView.AccountNumber) ||
					string.IsNullOrEmpty(PaymentView.BankName) ||
					string.IsNullOrEmpty(PaymentView.BankCode))))
				MessageBox.Show(View, Properties.Resources.PaymentNotAllFieldsFilledOut, FormController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			else if (!string.IsNullOrEmpty(paymentView.VatNumber) && !OnlineService.Server.UpdateVatNumber(Context.CompanyProfile.FsAccount.GetCredentials(), Context.CompanyProfile.Number, paymentView.VatNumber))
				MessageBox.Show(View, Properties.Resources.VatNumberNotValid, FormController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				ActivateConfirmView();
		}

		private void ActivateConfirmView()
		{
			// Puts the price of the template chosen in the templates step on the confirm view
			// before showing it.
			var template = AvailableTemplatesView.List.View.SelectedLicenseTemplate;

			ConfirmView.SetInvoicePrice(template.Price);
			CurrentView = ConfirmView;
			UpdateConfirmHandlers();
		}

		private void UpdateConfirmHandlers()
		{
			RegisterBackHandler(new ClickHandler(ActivatePaymentView));
			RegisterNextHandler(null);
			// Finish is enabled only while the confirm view reports Confirmed; the
			// ConfirmedChanged handler reruns this method whenever that changes.
			RegisterFinishHandler(ConfirmView.Confirmed ? (ClickHandler)FinishRegisterOnline : null);
			RegisterCancelHandler();
		}

		private void FinishRegisterOnline()
		{
			Alrato.Common.CommonService.LicenseData license = null;
			// Requests the license for the selected template with the billing address, adding bank
			// details only for direct debit. It reads the availableTemplatesView field directly,
			// which the templates step has already created.
			if (TryExecTransactionally(() =>
			{
				license = OnlineService.RequestLicense(Context.CompanyProfile,
					availableTemplatesView.List.View.SelectedLicenseTemplate.Id,
					new Alrato.Common.CommonService.Address
					{
						Name = PaymentView.BillingCompany,
						Address1 = PaymentView.BillingAddress1,
						Address2 = PaymentView.BillingAddress2,
						PostalCode = PaymentView.BillingPostalCode,
						City = PaymentView.BillingCity
					},
					paymentView.UseDirectDebit
						? new Alrato.Common.CommonService.DirectDebitPayment { AccountHolder = PaymentView.AccountHolder, AccountNumber = PaymentView.AccountNumber, BankCode = PaymentView.BankCode, BankName = PaymentView.BankName }
						: null);
			}))
			{
				// On success, opens the confirmation page built from the license template ID and
				// profile number, refreshes the open-orders flag and warnings, then closes.
				BootStrapper.TryOpenWeb(string.Format(Properties.Resources.LicenseConfirmationUrl, license.Template.Id, Context.CompanyProfile.Number));
				// Update warnings
				Alrato.Common.CommonService.Credentials credentials = this.Context.CompanyProfile.FsAccount.GetCredentials();
				ShellController.HasOpenOrders = OnlineService.Server.HasOrders(credentials, this.Context.CompanyProfile.Number, true);
				ShellController.UpdateWarnings();
				CloseForm();
			}
		}

		private void ConfirmView_OnConfirmedChanged(object sender, EventArgs e)
		{
			UpdateConfirmHandlers();
		}

		public void ActivateRegisterOfflineView()
		{
			CurrentView = RegisterOfflineView;

			RegisterBackHandler(new ClickHandler(ActivateWelcomeView));
			RegisterNextHandler(null);
			RegisterFinishHandler(new ClickHandler(FinishRegisterOffline));
			RegisterCancelHandler();
		}

		private void FinishRegisterOffline()
		{
			// A null result means the key was rejected, so the invalid-key message is shown and
			// the wizard stays open; otherwise the wizard closes.
			if (OnlineService.RegisterLicenseKey(RegisterOfflineView.Country,
					RegisterOfflineView.LicenseKey,
					RegisterOfflineView.CompanyName,
					RegisterOfflineView.PostalCode,
					RegisterOfflineView.OrganisationNumber) == null)
				MessageBox.Show(View, new InvalidLicenseKeyException().Message, FormController.View.Text, MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			else
				CloseForm();
		}
	}
}
