/*
 * Drives a wizard that ties the application to a company profile, moving from a welcome page to
 * choosing or signing into an online account, then to picking an existing online profile or
 * registering a new one. Each Activate method swaps the current view and rebinds the Back, Next,
 * Finish and Cancel handlers, so the flow is a chain of handler registrations rather than a fixed
 * page order. The userAccount and companyProfile fields carry state between pages. Every finishing
 * path ends in CompanyProfileSelected, which hands the profile to the shell and closes the wizard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DataObjects.NET;
using Alrato.Common.CommonService;
using Alrato.Common.Exceptions;
using Alrato.Data;
using Alrato.Data.Exceptions;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Registration {
	/// <summary>
	/// Controller for the <see cref="RegisterCompanyProfileWizard"/>.
	/// </summary>
	/// <seealso cref="WizardController"/>
	public class RegisterCompanyProfileController : WizardController {
		#region Private/Internal fields

		private IRegisterCompanyProfileInfoView companyInfoView;
		/// <summary>
		/// Result of the wizard, set by whichever finish path succeeds and then published through
		/// the CompanyProfile property and the context.
		/// </summary>
		private CompanyProfile companyProfile;
		private IRegisterOfflineLicenseView registerOfflineView;
		private IRegisterCompanyProfileSelectCompanyProfileView selectCompanyProfilesView;
		private IRegisterCompanyProfileSelectAccountView selectUserAccountView;
		private IUserAccountLoginView userAccountLoginView;
		private IRegisterCompanyProfileWelcomeView welcomeView;
		/// <summary>
		/// Set either by choosing a stored account or by the login page, and read later when
		/// fetching online profiles and when registering a new profile.
		/// </summary>
		private FsAccount userAccount;

		#endregion Private/Internal fields

		#region Public/Protected Methods

		/// <summary>
		/// Creates a new instance of <see cref="RegisterCompanyProfileController"/>.
		/// </summary>
		/// <param name="view">The <see cref="IWizardView"/> that is the view used in this controller.</param>
		public RegisterCompanyProfileController(IWizardView view) : base(view) { }

		#endregion Public/Protected Methods

		#region Private/Internal Properties

		/// <summary>
		/// Each view is reached through GetView with its backing field passed by reference.
		/// </summary>
		private IRegisterCompanyProfileWelcomeView WelcomeView {
			get { return GetView(ref welcomeView); }
		}

		private IRegisterOfflineLicenseView RegisterOfflineView {
			get { return GetView(ref registerOfflineView); }
		}

		private IUserAccountLoginView UserAccountLoginView {
			get { return GetView(ref userAccountLoginView); }
		}

		private IRegisterCompanyProfileInfoView CompanyInfoView {
			get { return GetView(ref companyInfoView); }
		}

		private IRegisterCompanyProfileSelectAccountView SelectUserAccountView {
			get { return GetView(ref selectUserAccountView); }
		}

		private IRegisterCompanyProfileSelectCompanyProfileView SelectCompanyProfilesView {
			get {
				// The extra argument subscribes to the add-new choice so that toggling it rebinds
				// Next and Finish on this page.
				return GetView(ref selectCompanyProfilesView,
					v => v.AddNewCompanyProfileChanged += SelectCompanyProfilesView_OnAddNewCompanyProfileChanged);
			}
		}

		#endregion Private/Internal Properties
		#region Private/Internal Methods

		/// <summary>
		/// Called when the user interface is fully loaded.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		public override void OnLoad(EventArgs e) {
			ActivateWelcomeView();
			base.OnLoad(e);
		}

		/// <summary>
		/// Activates the welcome view.
		/// </summary>
		public void ActivateWelcomeView() {
			CurrentView = WelcomeView;
			// The first page has no Back target, and Next always starts the online branch.
			RegisterBackHandler(null);
			RegisterNextHandler(new ClickHandler(InitiateOnline));
			RegisterFinishHandler(null);
			RegisterCancelHandler();
		}

		private void InitiateOnline() {
			// Stored accounts let the user pick one, while with none at all the wizard goes
			// straight to the email login page.
			if(OnlineService.GetFsAccounts().Count > 0) ActivateSelectAccountView();
			else ActivateLogInView();
		}

		private void ActivateSelectAccountView() {
			CurrentView = SelectUserAccountView;
			RegisterBackHandler(new ClickHandler(ActivateWelcomeView));
			RegisterNextHandler(new ClickHandler(SelectAccountView_Next));
			RegisterFinishHandler(null);
			RegisterCancelHandler();
		}

		private void SelectAccountView_Next() {
			if(SelectUserAccountView.AddNewAccount) ActivateLogInView();
			else {
				userAccount = SelectUserAccountView.List.SelectedFsAccount;
				LoggedIn_Next();
			}
		}

		private void LoggedIn_Next() {
			// If the account has any online profiles the user picks one, and with zero profiles
			// the wizard jumps directly to the new-profile form.
			IList<CompanyProfileData> companyProfiles = userAccount.GetOnlineCompanyProfiles(true);
			if(companyProfiles.Count > 0) {
				SelectCompanyProfilesView.List.Load(companyProfiles);
				ActivateSelectCompanyProfilesView();
			}
			else ActivateCompanyInfoView();
		}

		private void ActivateSelectCompanyProfilesView() {
			CurrentView = SelectCompanyProfilesView;
			RegisterBackHandler(new ClickHandler(ActivateWelcomeView));
			// Next or Finish is bound from the checkbox's current state, and the change event
			// keeps it in step afterwards.
			CompanyInfoView_UpdateNext();
			RegisterCancelHandler();
		}

		/// <summary>
		/// Adding a new profile needs another page, so Next is bound, while choosing an existing
		/// one can finish at once.
		/// </summary>
		private void CompanyInfoView_UpdateNext() {
			if(SelectCompanyProfilesView.AddNewCompanyProfile) {
				RegisterNextHandler(new ClickHandler(ActivateCompanyInfoView));
				RegisterFinishHandler(null);
			}
			else {
				RegisterNextHandler(null);
				RegisterFinishHandler(new ClickHandler(FinishCompanyProfileSelected));
			}
		}

		private void SelectCompanyProfilesView_OnAddNewCompanyProfileChanged(object sender, EventArgs e) {
			CompanyInfoView_UpdateNext();
		}

		private void ActivateLogInView() {
			CurrentView = UserAccountLoginView;
			RegisterBackHandler(new ClickHandler(UserAccountLogin_Back));
			RegisterNextHandler(new ClickHandler(UserAccountLogin_Next));
			RegisterFinishHandler(null);
			RegisterCancelHandler();
		}

		private void UserAccountLogin_Back() {
			// In the password step, Back returns to email entry instead of leaving the login page.
			if(UserAccountLoginView.Step2) UserAccountLoginView.Step2 = false;
			else ActivateWelcomeView();
		}

		private void UserAccountLogin_Next() {
			if(!UserAccountLoginView.Step2) {
				if(string.IsNullOrEmpty(UserAccountLoginView.Email)) {
					MessageBox.Show(
						View, Resources.UserAccountLogin_MissingData, ShellController.View.Text, MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return;
				}
				// LoggedIn_Next runs inside the try, so a failure while fetching profiles is also
				// reported with the email-registration message.
				try {
					ExecTransactionally(() => {
						userAccount = OnlineService.CreateEmailAccount(UserAccountLoginView.Email);
					});
					LoggedIn_Next();
				}
				catch(EmailIsAlreadyRegisteredException) {
					// An already registered email triggers the password-forgotten request and
					// switches to the password step, so the next click signs in instead.
					OnlineService.PasswordForgotten(UserAccountLoginView.Email);
					UserAccountLoginView.Step2 = true;
				}
				catch(Exception exception) {
					ShellController.BootStrapper.HandleException(this,
						new ExceptionEventArgs(exception, Resources.UserAccountLogin_EmailRegistrationFailed));
				}
			}
			else {
				if(string.IsNullOrEmpty(UserAccountLoginView.Password)) {
					MessageBox.Show(View, Resources.UserAccountLogin_PasswordMissing, ShellController.View.Text,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// Continues only when the sign-in transaction reports success and userAccount has
				// been assigned.
				if(
					TryExecTransactionally(
						() => userAccount = OnlineService.SignIn(UserAccountLoginView.Email, UserAccountLoginView.Password),
						true)) {
					LoggedIn_Next();
				}
			}
		}

		private void ActivateCompanyInfoView() {
			CurrentView = CompanyInfoView;
			RegisterBackHandler(new ClickHandler(ActivateWelcomeView));
			RegisterNextHandler(null);
			RegisterFinishHandler(new ClickHandler(FinishRegisterOnline));
			RegisterCancelHandler();
		}

		private void FinishCompanyProfileSelected() {
			companyProfile = OnlineService.CreateCompanyProfileLocally(userAccount,
				SelectCompanyProfilesView.List.View.SelectedCompanyProfile);
			CompanyProfileSelected();
		}

		private void FinishRegisterOnline() {
			// Reads the backing field directly, which was filled when ActivateCompanyInfoView went
			// through the CompanyInfoView property before Finish was bound. Company name, first
			// address line, postal code and city are required, and any of them being empty keeps
			// the user on the page.
			if(string.IsNullOrEmpty(companyInfoView.CompanyName) || string.IsNullOrEmpty(companyInfoView.Address1) ||
				string.IsNullOrEmpty(companyInfoView.PostalCode) || string.IsNullOrEmpty(companyInfoView.City)) {
				MessageBox.Show(View, Resources.FillOutCompanyNameAndAddress, ShellController.View.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if(
				TryExecTransactionally(
					() => {
						companyProfile = OnlineService.RegisterCompanyProfile(userAccount, CompanyInfoView.Country,
							CompanyInfoView.CompanyName, CompanyInfoView.Address1, CompanyInfoView.Address2,
							CompanyInfoView.PostalCode, CompanyInfoView.City, CompanyInfoView.Telephone,
							CompanyInfoView.Email, CompanyInfoView.OrganisationNumber);
					}, true)) {
				// The test-license attempt's outcome is not checked here, and
				// CompanyProfileSelected later ensures a license anyway.
				OnlineService.TryGetTestLicense(companyProfile);
				CompanyProfileSelected();
			}
		}

		private void CompanyProfileSelected() {
			// The context gets the new profile before the form closes and settings are shown, so
			// the following steps work on that profile. Finally the profile number is formatted
			// into the finished-registration address and opened.
			Context.CompanyProfile = companyProfile;
			CloseForm();
			ShellController.ShowSettings();
			ShellController.CompanyProfileLogic.EnsureCompanyProfileHasLicense(companyProfile);
			BootStrapper.TryOpenWeb(string.Format(Resources.RegistrationFinishedUrl, companyProfile.Number));
		}

		private void ActivateRegisterOfflineView() {
			CurrentView = RegisterOfflineView;
			RegisterBackHandler(new ClickHandler(ActivateWelcomeView));
			RegisterNextHandler(null);
			RegisterFinishHandler(new ClickHandler(FinishRegisterOffline));
			RegisterCancelHandler();
		}

		private void FinishRegisterOffline() {
			License license = OnlineService.RegisterLicenseKey(RegisterOfflineView.Country, RegisterOfflineView.LicenseKey,
				RegisterOfflineView.CompanyName, RegisterOfflineView.PostalCode, RegisterOfflineView.OrganisationNumber);
			// A null license means the key was rejected, and only the exception's message text is
			// shown, without throwing, leaving the wizard open for correction.
			if(license == null) {
				MessageBox.Show(View, new InvalidLicenseKeyException().Message, FormController.View.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			companyProfile = license.CompanyProfile;
			CompanyProfileSelected();
		}

		#endregion Private/Internal Methods

		#region Public Properties

		/// <summary>
		/// Gets the company profile assosiated with this wizard.
		/// </summary>
		public CompanyProfile CompanyProfile {
			get { return companyProfile; }
		}

		/// <summary>
		/// Gets the user account assosiated with this wizard.
		/// </summary>
		public FsAccount UserAccount {
			get { return userAccount; }
		}

		#endregion Public Properties
	}
}
