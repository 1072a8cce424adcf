/*
 * Acts as the controller for the application's main shell window. It titles the window with the
 * data layer's version and refreshes licence warnings whenever a batch of data changes touches a
 * License. It runs startup checks when the form is first shown and asks the user to confirm exit.
 * It also opens wizards, print previews and navigation targets in the shell's child views. A
 * single ApplicationMessageLogic instance is shared by the change handler, the startup path and
 * the background checks.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using Alrato.Common;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.Logic.Products;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic.Journal;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic
{
    public class ShellController : FormControllerBase
    {
        private ApplicationMessageLogic messageLogic;
        private CompanyProfileLogic companyProfileLogic;
        private UpgradeLogic upgradeLogic;

        private readonly IBootStrapper bootStrapper;

        /// <summary>
        /// Passes null as the second base argument. AskForExit starts true, so a normal close
        /// prompts the user unless ExitApplication(false) clears it.
        /// </summary>
        public ShellController(IShellView view, IBootStrapper bootStrapper)
            : base(view, null)
        {
            AskForExit = true;
            this.bootStrapper = bootStrapper;
            CanOrderLicense = true;
            upgradeLogic = new UpgradeLogic( this );
            messageLogic = new ApplicationMessageLogic( this );
            companyProfileLogic = new CompanyProfileLogic( this );
            Version v = DataConnectionBase.CurrentVersion;
            // The pattern's placeholders are filled with the name, then major, minor and build.
            // For version 3.2.150 they receive 3, 2 and 150.
            view.Text =
                string.Format( Resources.ApplicationTitlePattern,
                    Resources.ApplicationName, v.Major, v.Minor, v.Build );
            // The handler may run on a non-UI thread, so it marshals its work onto the view's
            // thread.
            EventService.AfterChanges += new BatchEventsHandler( EventService_OnAfterChanges );
        }
        /// <summary>
        /// Scans one batch for any change to a License entity. The break keeps warnings refreshed
        /// only once per batch, even when several licences changed together.
        /// </summary>
        private void EventService_OnAfterChanges( BatchEventsArgs e )
        {
            foreach ( ChangeEventArgs ev in e.Events )
            {
                if ( ev.DataObjectType.SourceType == typeof( License ) )
                {
                    if ( View.InvokeRequired )
                    {
                        View.Invoke( new System.Threading.ThreadStart( messageLogic.UpdateWarnings ) );
                    }
                    else
                    {
                        messageLogic.UpdateWarnings();
                    }
                    break;
                }
            }
        }

        public CompanyProfileLogic CompanyProfileLogic
        {
            get { return companyProfileLogic; }
        }

        public void UpdateWarnings()
        {
            messageLogic.UpdateWarnings();
        }

        public IBootStrapper BootStrapper
        {
            get { return bootStrapper; }
        }

        protected override ContextService GetContextService()
        {
            return new ContextService();
        }

        protected override ShellController GetShellController()
        {
            return this;
        }

        public IShellView View
        {
            get { return (IShellView)base.View; }
        }

        public bool HasUnpaidInvoices { get; set; }

        public bool AskForExit { get; set; }

        public bool AskForBackup { get; set; }

        public bool HasOpenOrders { get; set; }

        public bool CanOrderLicense { get; set; }

        /// <summary>
        /// Only vouchers that are Documents are opened; any other voucher is ignored. The documents
        /// area is activated first, then the document's own view, and only then is it selected.
        /// </summary>
        public void OpenVoucher( Voucher voucher )
        {
            Alrato.Ff.Core.Entities.Document doc = voucher as Alrato.Ff.Core.Entities.Document;
            if ( doc != null )
            {
                DocumentController dc = View.DocumentsController.View.GetController( doc );
                View.Activate( View.DocumentsController.View );
                View.DocumentsController.View.Activate( dc.View );
                dc.SelectedObject = doc;
            }
        }


        public void ExitApplication()
        {
            ExitApplication( true );
        }

        /// <summary>
        /// Passing false clears AskForExit, so the closing handler skips the prompt. Passing true
        /// leaves the flag unchanged. Application.Exit raises closing with ApplicationExitCall.
        /// </summary>
        public void ExitApplication( bool confirm )
        {
            if(!confirm ) AskForExit = false;
            Application.Exit();
        }

        /// <summary>
        /// Startup work runs only when a session exists. If no company profile can be ensured, the
        /// app exits without confirmation and skips both the online checks and the warning refresh.
        /// </summary>
        public override void OnFormShown()
        {
            base.OnFormShown();
            Session session = Context.Session;
            if ( session != null )
            {
                if ( !companyProfileLogic.EnsureCompanyProfileExists() )
                {
                    ExitApplication( false );
                    return;
                }

                // Online checks go to the thread pool so the window stays responsive while the
                // warnings below are updated synchronously.
                System.Threading.ThreadPool.QueueUserWorkItem( DoBackgroundOnlineChecks );
                messageLogic.UpdateWarnings();
            }
        }

        public override void OnFormClosing( FormClosingEventArgs e )
        {
            if ( AskForExit )
            {
                // Only user closes and Application.Exit calls are confirmed; any other close
                // reason proceeds without a prompt. The close is cancelled unless the answer is
                // Yes.
                if ( e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.ApplicationExitCall )
                {
                    e.Cancel = MessageBox.Show( View, Resources.ConfirmExitApplication, View.Text,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question ) != DialogResult.Yes;
                }
            }
            base.OnFormClosing( e );
        }

        public override void OnFormClosed()
        {
            // User settings are saved before the base class finishes closing.
            UserSettings.Default.Save();
            base.OnFormClosed();
        }


        public void ShowNewCompanyWizard()
        {
            IWizardView v;
            RegisterCompanyProfileController c;
            IControlFormView f = bootStrapper.CreateWizardWindow<RegisterCompanyProfileController>( out v, out c );
            f.Text = Resources.RegisterNewCompany;
            f.ShowDialog( View );
        }

        public void ShowNewLicenseWizard( bool offline )
        {
            IWizardView v;
            RegisterNewLicenseController c;
            IControlFormView f = bootStrapper.CreateWizardWindow<RegisterNewLicenseController>( out v, out c );
            f.Text = Resources.RegisterNewLicense;
            // Switches the wizard to its offline registration view before the dialog is shown
            // modally.
            if ( offline ) c.ActivateRegisterOfflineView();
            f.ShowDialog( View );
        }

        public void ShowSettings()
        {
            // Opens the settings area directly on the legal company information page.
            View.Activate( View.SettingsController.View );
            ICompanyInfoView icv = View.SettingsController.View.CompanyInfo.View;
            icv.Activate( icv.LegalCompanyInformation.View );
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it opens and disposes its own session rather than using
        /// Context.Session. The three checks run one after another on that shared session.
        /// </summary>
        private void DoBackgroundOnlineChecks( object state )
        {
            using(Session s = DataContext.GetNewSession() )
            {
                companyProfileLogic.OnDoBackgroundOnlineChecks( s );
                messageLogic.OnDoBackgroundOnlineChecks( s );
                upgradeLogic.OnDoBackgroundOnlineChecks( s );
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any command starting with "http" is opened as a
        /// web address, and other unknown commands do nothing.
        /// </summary>
        public void OnInfoLabelLinkClicked( string command )
        {
            switch ( command )
            {
                case "BuyLicense":
                    ShowNewLicenseWizard( false );
                    break;
                case "BuyLicenseOffline":
                    ShowNewLicenseWizard( true );
                    break;
                case "ShowUnpaidInvoices":
                    messageLogic.ShowUnpaidInvoices();
                    break;
            }

            if ( command.StartsWith( "http" ) )
            {
                Alrato.Ff.App.Logic.BootStrapper.TryOpenWeb( command );
            }
        }

        public PrintPreviewController ShowPrintPreview( PerpetuumSoft.Reporting.DOM.Document document )
        {
            IPrintPreviewView v;
            IControlFormView f= BootStrapper.CreateViewInWindow<IPrintPreviewView>( out v);
            // Makes the preview window resizable. It is shown modeless and owned by the shell, and
            // its controller is returned so the caller can keep working with it.
            f.FixedSize = false;
            v.Controller.ShowDocument( document);
            f.Show( View );
            return v.Controller;
        }

        public PrintPreviewController ShowPrintPreview( PerpetuumSoft.Reporting.DOM.Document document, string documentName )
        {
            IPrintPreviewView v;
            IControlFormView f = BootStrapper.CreateViewInWindow<IPrintPreviewView>( out v );
            f.FixedSize = false;
            v.Controller.ShowDocument( document, documentName );
            f.Show( View );
            return v.Controller;
        }

        /// <summary>
        /// Creates a preview view only to use its print dialog. The window created with it is not
        /// shown here, and the result reports the dialog's outcome with the chosen settings.
        /// </summary>
        public bool ShowPrintDialog( out PrinterSettings settings )
        {
            IPrintPreviewView v;
            BootStrapper.CreateViewInWindow<IPrintPreviewView>( out v );
            return v.Print( out settings );
        }

        public void ShowAccountEntries()
        {
            // Activates the journals area first and then its account entries view inside it.
            View.Activate( View.JournalsController.View );
            View.JournalsController.View.Activate( View.JournalsController.View.AccountEntriesController.View );
        }

        public void GotoProduct( Product product )
        {
            // Brings the products area forward before asking its controller to select the given
            // product.
            View.Activate( View.ProductsController.View);
            View.ProductsController.SelectProduct( product );
        }
    }
}
