/*
 * A WinForms settings page that stacks collapsible group boxes, each holding a child control for
 * one part of the company record: name and address, legal data, phone numbers, e-mail addresses,
 * bank account and license. A toolbar above them has one button that asks the controller to show
 * the new-company wizard. CompanyInfoController is created through CreateController, and it
 * reaches each section through the view properties, which return the child controls' own
 * controllers. Activate, IsVisible and SetVisible all resolve a child view to its group box
 * through GetGroupBox. Expanding any group except name and address hands the event to
 * CollapseOtherGroups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.General;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Properties;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Implements ICompanyInfoView, so the controller drives this page through that interface
    /// rather than through the concrete control.
    /// </summary>
    public class CompanyInfoControl : ControlBase, Alrato.Ff.App.Logic.Settings.ICompanyInfoView
    {
        private NameAndAddressControl nameAndAddressControl1;
        private Infragistics.Win.Misc.UltraExpandableGroupBox groupNameAndAddress;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel1;
        private Infragistics.Win.Misc.UltraExpandableGroupBox groupPhoneNumbers;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel2;
        private Infragistics.Win.Misc.UltraExpandableGroupBox groupEmailAddresses;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanelMarketResearch;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel4;
        private Infragistics.Win.Misc.UltraExpandableGroupBox groupBankAccounts;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel5;
        private Alrato.Ff.App.UI.General.PhoneNumbersControl phoneNumbersControl1;
        private Alrato.Ff.App.UI.General.EmailAddressesControl emailAddressesControl1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel4;
        private Alrato.Ff.App.UI.General.BankAccountControl bankAccountControl1;
        private Infragistics.Win.Misc.UltraExpandableGroupBox groupLegalInformation;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel6;
        private System.Windows.Forms.Panel panel5;
        private LegalCompanyInformationControl legalCompanyInformationControl1;
        private System.Windows.Forms.Panel panel6;
        private LicenseInformationControl licenseInformationControl1;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager1;
        private System.Windows.Forms.Panel ControlBase_Fill_Panel;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ControlBase_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ControlBase_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ControlBase_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ControlBase_Toolbars_Dock_Area_Bottom;
        private Infragistics.Win.Misc.UltraExpandableGroupBox groupLicenseInformation;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel7;
        private System.Windows.Forms.Panel panel0;
        private System.Windows.Forms.Panel panelMarketResearch;

        public CompanyInfoControl()
            : base() 
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // InitializeComponent assigns fixed English captions; these lines replace them at
            // runtime, so caption text edited in the designer never reaches the user.
            groupNameAndAddress.Text = Alrato.Ff.Localization.Dialogs.NameAndAddress;
            groupLegalInformation.Text = Alrato.Ff.Localization.Dialogs.LegalInformation;
            groupPhoneNumbers.Text = Alrato.Ff.Localization.Dialogs.PhoneNumbers;
            groupEmailAddresses.Text = Alrato.Ff.Localization.Dialogs.EmailAddresses;
            groupBankAccounts.Text = Alrato.Ff.Localization.Dialogs.BankAccount;
            groupLicenseInformation.Text = Alrato.Ff.Localization.Dialogs.LicenseInformation;

            // Tools[0] is buttonTool2, the only tool InitializeComponent adds to the manager's
            // Tools collection; adding or reordering tools there changes which tool receives this
            // caption.
            ultraToolbarsManager1.Tools[0].SharedProps.Caption = Alrato.Ff.Localization.Dialogs.RegisterNewCompanyButton;

            }
        #region Controller

        /// <summary>
        /// The Controller property below casts base.Controller to CompanyInfoController, so this
        /// must keep returning that type or the cast throws InvalidCastException.
        /// </summary>
        protected override ControlControllerBase CreateController()
        {
            return new CompanyInfoController(this);
        }

        /// <summary>
        /// Gets the logic-part of the control/logic pair.
        /// </summary>
        public new CompanyInfoController Controller
        {
            get { return (CompanyInfoController) base.Controller; }
        }

        #endregion

        #region Views

        /// <summary>
        /// Each view property returns the embedded child control's controller, letting
        /// CompanyInfoController work with a section's logic without touching the child control
        /// itself.
        /// </summary>
        public PhoneNumbersController PhoneNumbers
        {
            get { return phoneNumbersControl1.Controller; }
        }

        public NameAndAddressController NameAndAddress
        {
            get { return nameAndAddressControl1.Controller; }
        }

        public EmailAddressesController EmailAddresses
        {
            get { return emailAddressesControl1.Controller; }
        }

        public BankAccountController BankAccounts
        {
            get { return bankAccountControl1.Controller; }
        }

        public LegalCompanyInformationController LegalCompanyInformation
        {
            get { return legalCompanyInformationControl1.Controller; }
        }

        public LicenseInformationController LicenseInformation
        {
            get { return this.licenseInformationControl1.Controller; }
        }

        #endregion

        /// <summary>
        /// Shared ExpandedStateChanging handler, subscribed only by the five groups passed here;
        /// groupNameAndAddress has no subscription, so expanding or collapsing it never reaches
        /// CollapseOtherGroups.
        /// </summary>
        private void group_ExpandedStateChanging(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CollapseOtherGroups(sender, e, 
                groupPhoneNumbers,
                groupEmailAddresses,
                groupBankAccounts,
                this.groupLegalInformation,
                this.groupLicenseInformation);
        }

        #region Activation

        /// <summary>
        /// Works only for the six child views known to GetGroupBox; any other view makes it throw
        /// before anything is expanded.
        /// </summary>
        public void Activate(IControlView view)
        {
            GetGroupBox(view).Expanded = true;
        }

        /// <summary>
        /// Matches by reference against the six embedded child controls, so passing
        /// phoneNumbersControl1 yields groupPhoneNumbers, while another instance of the same
        /// control type falls through to the exception.
        /// </summary>
        private UltraExpandableGroupBox GetGroupBox(IControlView view)
        {
            if(view == phoneNumbersControl1)
            {
                return groupPhoneNumbers;
            }
            if(view == emailAddressesControl1)
            {
                return groupEmailAddresses;
            }
            if(view == bankAccountControl1)
            {
                return groupBankAccounts;
            }
            if (view == legalCompanyInformationControl1)
            {
                return groupLegalInformation;
            }
            if (view == nameAndAddressControl1)
            {
                return groupNameAndAddress;
            }
            if (view == this.licenseInformationControl1)
            {
                return this.groupLicenseInformation;
            }
            // Reached for null and for any view not embedded in this page.
            throw new ArgumentException("Not a valid view", "view");
        }

        #endregion

        #region Visibility

        /// <summary>
        /// Reports the visibility of the enclosing group box, not of the child control, so hiding a
        /// section through SetVisible hides its caption bar as well as its contents.
        /// </summary>
        public bool IsVisible(IControlView view)
        {
            return GetGroupBox(view).Visible;
        }

        public void SetVisible(IControlView view, bool visible)
        {
            GetGroupBox(view).Visible = visible;
        }

        #endregion

        /// <summary>
        /// The key must match the "NewCompany" key given to both ButtonTool instances in
        /// InitializeComponent; if the key is renamed there only, clicks silently do nothing.
        /// </summary>
        private void ultraToolbarsManager1_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (e.Tool.Key == "NewCompany")
            {
                Controller.ShowNewCompanyWizard();
            }
        }

        #region IControlView Members

        /// <summary>
        /// Explicit implementation forwarding to Control.Enabled, so disabling through IControlView
        /// disables the whole page, including every child section and the toolbar dock areas it
        /// contains.
        /// </summary>
        bool Alrato.Ff.App.Logic.IControlView.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        #endregion

        #region IView Members

        /// <summary>
        /// Forwards to this control's own Visible, unlike IsVisible(view), which checks one
        /// section's group box.
        /// </summary>
        bool Alrato.Ff.App.Logic.IView.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }

        /// <summary>
        /// Forwards to Control.UseWaitCursor; WinForms applies that setting to child controls as
        /// well, so the wait cursor covers every section.
        /// </summary>
        bool Alrato.Ff.App.Logic.IView.UseWaitCursor
        {
            get
            {
                return this.UseWaitCursor;
            }
            set
            {
                this.UseWaitCursor = value;
            }
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container holds ultraToolbarsManager1, which was constructed with it;
            // the child controls in Controls are disposed by the base Control disposal that
            // follows.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("cit");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("NewCompany");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("NewCompany");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.nameAndAddressControl1 = new Alrato.Ff.App.UI.Settings.NameAndAddressControl();
            this.groupNameAndAddress = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel1 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.groupPhoneNumbers = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel2 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.phoneNumbersControl1 = new Alrato.Ff.App.UI.General.PhoneNumbersControl();
            this.groupEmailAddresses = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanelMarketResearch = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.emailAddressesControl1 = new Alrato.Ff.App.UI.General.EmailAddressesControl();
            this.ultraExpandableGroupBoxPanel4 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.groupBankAccounts = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel5 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.bankAccountControl1 = new Alrato.Ff.App.UI.General.BankAccountControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.groupLegalInformation = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel6 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.legalCompanyInformationControl1 = new Alrato.Ff.App.UI.Settings.LegalCompanyInformationControl();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel6 = new System.Windows.Forms.Panel();
            this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.ControlBase_Fill_Panel = new System.Windows.Forms.Panel();
            this.panelMarketResearch = new System.Windows.Forms.Panel();
            this.groupLicenseInformation = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel7 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.licenseInformationControl1 = new Alrato.Ff.App.UI.Settings.LicenseInformationControl();
            this.panel0 = new System.Windows.Forms.Panel();
            this._ControlBase_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._ControlBase_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._ControlBase_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._ControlBase_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.nameAndAddressControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupNameAndAddress)).BeginInit();
            this.groupNameAndAddress.SuspendLayout();
            this.ultraExpandableGroupBoxPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupPhoneNumbers)).BeginInit();
            this.groupPhoneNumbers.SuspendLayout();
            this.ultraExpandableGroupBoxPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.phoneNumbersControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupEmailAddresses)).BeginInit();
            this.groupEmailAddresses.SuspendLayout();
            this.ultraExpandableGroupBoxPanelMarketResearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.emailAddressesControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBankAccounts)).BeginInit();
            this.groupBankAccounts.SuspendLayout();
            this.ultraExpandableGroupBoxPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bankAccountControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupLegalInformation)).BeginInit();
            this.groupLegalInformation.SuspendLayout();
            this.ultraExpandableGroupBoxPanel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.legalCompanyInformationControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
            this.ControlBase_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupLicenseInformation)).BeginInit();
            this.groupLicenseInformation.SuspendLayout();
            this.ultraExpandableGroupBoxPanel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.licenseInformationControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // nameAndAddressControl1
            // 
            this.nameAndAddressControl1.Address1 = "";
            this.nameAndAddressControl1.Address2 = "";
            this.nameAndAddressControl1.AutoSize = true;
            this.nameAndAddressControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.nameAndAddressControl1.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.nameAndAddressControl1.City = "";
            this.nameAndAddressControl1.Company = "";
            this.nameAndAddressControl1.Country = "";
            this.nameAndAddressControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.nameAndAddressControl1.Dirty = false;
            this.nameAndAddressControl1.DisableSaveOnNoAccess = true;
            this.nameAndAddressControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nameAndAddressControl1.Location = new System.Drawing.Point(0, 0);
            this.nameAndAddressControl1.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
            this.nameAndAddressControl1.MaximumSize = new System.Drawing.Size(1750, 0);
            this.nameAndAddressControl1.Name = "nameAndAddressControl1";
            this.nameAndAddressControl1.PostalCode = "";
            this.nameAndAddressControl1.Size = new System.Drawing.Size(1290, 475);
            this.nameAndAddressControl1.TabIndex = 0;
            // 
            // groupNameAndAddress
            // 
            this.groupNameAndAddress.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.groupNameAndAddress.Controls.Add(this.ultraExpandableGroupBoxPanel1);
            this.groupNameAndAddress.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupNameAndAddress.ExpandedSize = new System.Drawing.Size(1296, 511);
            this.groupNameAndAddress.Location = new System.Drawing.Point(0, 11);
            this.groupNameAndAddress.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.groupNameAndAddress.Name = "groupNameAndAddress";
            this.groupNameAndAddress.Size = new System.Drawing.Size(1296, 511);
            this.groupNameAndAddress.TabIndex = 1;
            this.groupNameAndAddress.Text = "Name and address";
            // 
            // ultraExpandableGroupBoxPanel1
            // 
            this.ultraExpandableGroupBoxPanel1.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.ultraExpandableGroupBoxPanel1.Controls.Add(this.nameAndAddressControl1);
            this.ultraExpandableGroupBoxPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel1.Location = new System.Drawing.Point(3, 33);
            this.ultraExpandableGroupBoxPanel1.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.ultraExpandableGroupBoxPanel1.Name = "ultraExpandableGroupBoxPanel1";
            this.ultraExpandableGroupBoxPanel1.Size = new System.Drawing.Size(1290, 475);
            this.ultraExpandableGroupBoxPanel1.TabIndex = 0;
            // 
            // groupPhoneNumbers
            // 
            this.groupPhoneNumbers.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.groupPhoneNumbers.Controls.Add(this.ultraExpandableGroupBoxPanel2);
            this.groupPhoneNumbers.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupPhoneNumbers.Expanded = false;
            this.groupPhoneNumbers.ExpandedSize = new System.Drawing.Size(1296, 163);
            this.groupPhoneNumbers.Location = new System.Drawing.Point(0, 591);
            this.groupPhoneNumbers.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.groupPhoneNumbers.Name = "groupPhoneNumbers";
            this.groupPhoneNumbers.Size = new System.Drawing.Size(1296, 35);
            this.groupPhoneNumbers.TabIndex = 2;
            this.groupPhoneNumbers.Text = "Phone numbers";
            this.groupPhoneNumbers.ExpandedStateChanging += new System.ComponentModel.CancelEventHandler(this.group_ExpandedStateChanging);
            // 
            // ultraExpandableGroupBoxPanel2
            // 
            this.ultraExpandableGroupBoxPanel2.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.ultraExpandableGroupBoxPanel2.Controls.Add(this.phoneNumbersControl1);
            this.ultraExpandableGroupBoxPanel2.Location = new System.Drawing.Point(-12727, -12083);
            this.ultraExpandableGroupBoxPanel2.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.ultraExpandableGroupBoxPanel2.Name = "ultraExpandableGroupBoxPanel2";
            this.ultraExpandableGroupBoxPanel2.Size = new System.Drawing.Size(1241, 314);
            this.ultraExpandableGroupBoxPanel2.TabIndex = 0;
            this.ultraExpandableGroupBoxPanel2.Visible = false;
            // 
            // phoneNumbersControl1
            // 
            this.phoneNumbersControl1.AutoSize = true;
            this.phoneNumbersControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.phoneNumbersControl1.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.phoneNumbersControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.phoneNumbersControl1.Dirty = false;
            this.phoneNumbersControl1.DisableSaveOnNoAccess = true;
            this.phoneNumbersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.phoneNumbersControl1.Location = new System.Drawing.Point(0, 0);
            this.phoneNumbersControl1.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
            this.phoneNumbersControl1.MaximumSize = new System.Drawing.Size(980, 0);
            this.phoneNumbersControl1.Name = "phoneNumbersControl1";
            this.phoneNumbersControl1.Size = new System.Drawing.Size(980, 314);
            this.phoneNumbersControl1.TabIndex = 0;
            // 
            // groupEmailAddresses
            // 
            this.groupEmailAddresses.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.groupEmailAddresses.Controls.Add(this.ultraExpandableGroupBoxPanelMarketResearch);
            this.groupEmailAddresses.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupEmailAddresses.Expanded = false;
            this.groupEmailAddresses.ExpandedSize = new System.Drawing.Size(1296, 161);
            this.groupEmailAddresses.Location = new System.Drawing.Point(0, 637);
            this.groupEmailAddresses.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.groupEmailAddresses.Name = "groupEmailAddresses";
            this.groupEmailAddresses.Size = new System.Drawing.Size(1296, 35);
            this.groupEmailAddresses.TabIndex = 3;
            this.groupEmailAddresses.Text = "E-mail addresses";
            this.groupEmailAddresses.ExpandedStateChanging += new System.ComponentModel.CancelEventHandler(this.group_ExpandedStateChanging);
            // 
            // ultraExpandableGroupBoxPanelMarketResearch
            // 
            this.ultraExpandableGroupBoxPanelMarketResearch.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.ultraExpandableGroupBoxPanelMarketResearch.Controls.Add(this.emailAddressesControl1);
            this.ultraExpandableGroupBoxPanelMarketResearch.Location = new System.Drawing.Point(-12727, -12083);
            this.ultraExpandableGroupBoxPanelMarketResearch.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.ultraExpandableGroupBoxPanelMarketResearch.Name = "ultraExpandableGroupBoxPanelMarketResearch";
            this.ultraExpandableGroupBoxPanelMarketResearch.Size = new System.Drawing.Size(1282, 253);
            this.ultraExpandableGroupBoxPanelMarketResearch.TabIndex = 0;
            this.ultraExpandableGroupBoxPanelMarketResearch.Visible = false;
            // 
            // emailAddressesControl1
            // 
            this.emailAddressesControl1.AutoSize = true;
            this.emailAddressesControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.emailAddressesControl1.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.emailAddressesControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.emailAddressesControl1.Dirty = false;
            this.emailAddressesControl1.DisableSaveOnNoAccess = true;
            this.emailAddressesControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emailAddressesControl1.Location = new System.Drawing.Point(0, 0);
            this.emailAddressesControl1.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
            this.emailAddressesControl1.MaximumSize = new System.Drawing.Size(980, 0);
            this.emailAddressesControl1.Name = "emailAddressesControl1";
            this.emailAddressesControl1.Size = new System.Drawing.Size(980, 253);
            this.emailAddressesControl1.TabIndex = 0;
            // 
            // ultraExpandableGroupBoxPanel4
            // 
            this.ultraExpandableGroupBoxPanel4.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.ultraExpandableGroupBoxPanel4.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraExpandableGroupBoxPanel4.Name = "ultraExpandableGroupBoxPanel4";
            this.ultraExpandableGroupBoxPanel4.Size = new System.Drawing.Size(200, 100);
            this.ultraExpandableGroupBoxPanel4.TabIndex = 0;
            this.ultraExpandableGroupBoxPanel4.Visible = false;
            // 
            // groupBankAccounts
            // 
            this.groupBankAccounts.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.groupBankAccounts.Controls.Add(this.ultraExpandableGroupBoxPanel5);
            this.groupBankAccounts.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBankAccounts.Expanded = false;
            this.groupBankAccounts.ExpandedSize = new System.Drawing.Size(1296, 211);
            this.groupBankAccounts.Location = new System.Drawing.Point(0, 683);
            this.groupBankAccounts.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.groupBankAccounts.Name = "groupBankAccounts";
            this.groupBankAccounts.Size = new System.Drawing.Size(1296, 35);
            this.groupBankAccounts.TabIndex = 4;
            this.groupBankAccounts.Text = "Bank account";
            this.groupBankAccounts.ExpandedStateChanging += new System.ComponentModel.CancelEventHandler(this.group_ExpandedStateChanging);
            // 
            // ultraExpandableGroupBoxPanel5
            // 
            this.ultraExpandableGroupBoxPanel5.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.ultraExpandableGroupBoxPanel5.Controls.Add(this.bankAccountControl1);
            this.ultraExpandableGroupBoxPanel5.Location = new System.Drawing.Point(-12727, -12083);
            this.ultraExpandableGroupBoxPanel5.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.ultraExpandableGroupBoxPanel5.Name = "ultraExpandableGroupBoxPanel5";
            this.ultraExpandableGroupBoxPanel5.Size = new System.Drawing.Size(1241, 422);
            this.ultraExpandableGroupBoxPanel5.TabIndex = 0;
            this.ultraExpandableGroupBoxPanel5.Visible = false;
            // 
            // bankAccountControl1
            // 
            this.bankAccountControl1.AutoSize = true;
            this.bankAccountControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.bankAccountControl1.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.bankAccountControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.bankAccountControl1.Dirty = false;
            this.bankAccountControl1.DisableSaveOnNoAccess = true;
            this.bankAccountControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bankAccountControl1.Location = new System.Drawing.Point(0, 0);
            this.bankAccountControl1.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
            this.bankAccountControl1.MaximumSize = new System.Drawing.Size(980, 0);
            this.bankAccountControl1.Name = "bankAccountControl1";
            this.bankAccountControl1.Size = new System.Drawing.Size(980, 422);
            this.bankAccountControl1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 522);
            this.panel1.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1296, 11);
            this.panel1.TabIndex = 5;
            // 
            // panel2
            // 
            this.panel2.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 672);
            this.panel2.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1296, 11);
            this.panel2.TabIndex = 6;
            // 
            // panel4
            // 
            this.panel4.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 626);
            this.panel4.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1296, 11);
            this.panel4.TabIndex = 8;
            // 
            // groupLegalInformation
            // 
            this.groupLegalInformation.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.groupLegalInformation.Controls.Add(this.ultraExpandableGroupBoxPanel6);
            this.groupLegalInformation.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupLegalInformation.ExpandedSize = new System.Drawing.Size(1296, 47);
            this.groupLegalInformation.Location = new System.Drawing.Point(0, 533);
            this.groupLegalInformation.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.groupLegalInformation.Name = "groupLegalInformation";
            this.groupLegalInformation.Size = new System.Drawing.Size(1296, 47);
            this.groupLegalInformation.TabIndex = 9;
            this.groupLegalInformation.Text = "Legal information";
            this.groupLegalInformation.ExpandedStateChanging += new System.ComponentModel.CancelEventHandler(this.group_ExpandedStateChanging);
            // 
            // ultraExpandableGroupBoxPanel6
            // 
            this.ultraExpandableGroupBoxPanel6.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.ultraExpandableGroupBoxPanel6.Controls.Add(this.legalCompanyInformationControl1);
            this.ultraExpandableGroupBoxPanel6.Location = new System.Drawing.Point(-23333, -22308);
            this.ultraExpandableGroupBoxPanel6.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.ultraExpandableGroupBoxPanel6.Name = "ultraExpandableGroupBoxPanel6";
            this.ultraExpandableGroupBoxPanel6.Size = new System.Drawing.Size(1282, 382);
            this.ultraExpandableGroupBoxPanel6.TabIndex = 0;
            this.ultraExpandableGroupBoxPanel6.Visible = false;
            // 
            // legalCompanyInformationControl1
            // 
            this.legalCompanyInformationControl1.AutoSize = true;
            this.legalCompanyInformationControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.legalCompanyInformationControl1.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.legalCompanyInformationControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.legalCompanyInformationControl1.Dirty = false;
            this.legalCompanyInformationControl1.DisableSaveOnNoAccess = true;
            this.legalCompanyInformationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.legalCompanyInformationControl1.Location = new System.Drawing.Point(0, 0);
            this.legalCompanyInformationControl1.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
            this.legalCompanyInformationControl1.MaximumSize = new System.Drawing.Size(980, 0);
            this.legalCompanyInformationControl1.Name = "legalCompanyInformationControl1";
            this.legalCompanyInformationControl1.Size = new System.Drawing.Size(980, 382);
            this.legalCompanyInformationControl1.TabIndex = 0;
            // 
            // panel5
            // 
            this.panel5.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(0, 580);
            this.panel5.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(1296, 11);
            this.panel5.TabIndex = 10;
            // 
            // panel6
            // 
            this.panel6.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(0, 718);
            this.panel6.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(1296, 11);
            this.panel6.TabIndex = 11;
            // 
            // ultraToolbarsManager1
            // 
            this.ultraToolbarsManager1.DesignerFlags = 1;
            this.ultraToolbarsManager1.DockWithinContainer = this;
            this.ultraToolbarsManager1.LockToolbars = true;
            this.ultraToolbarsManager1.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.ultraToolbarsManager1.ShowFullMenusDelay = 500;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1});
            ultraToolbar1.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            ultraToolbar1.Settings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            ultraToolbar1.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            ultraToolbar1.Settings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
            ultraToolbar1.Text = "cit";
            this.ultraToolbarsManager1.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            appearance1.Image = global::Alrato.Ff.App.Properties.Resources.company__add_24;
            buttonTool2.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
            buttonTool2.SharedPropsInternal.Caption = "Register New Company";
            buttonTool2.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
            this.ultraToolbarsManager1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool2});
            this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
            // 
            // ControlBase_Fill_Panel
            // 
            this.ControlBase_Fill_Panel.AutoScroll = true;
            this.ControlBase_Fill_Panel.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.ControlBase_Fill_Panel.Controls.Add(this.panelMarketResearch);
            this.ControlBase_Fill_Panel.Controls.Add(this.groupLicenseInformation);
            this.ControlBase_Fill_Panel.Controls.Add(this.panel6);
            this.ControlBase_Fill_Panel.Controls.Add(this.groupBankAccounts);
            this.ControlBase_Fill_Panel.Controls.Add(this.panel2);
            this.ControlBase_Fill_Panel.Controls.Add(this.groupEmailAddresses);
            this.ControlBase_Fill_Panel.Controls.Add(this.panel4);
            this.ControlBase_Fill_Panel.Controls.Add(this.groupPhoneNumbers);
            this.ControlBase_Fill_Panel.Controls.Add(this.panel5);
            this.ControlBase_Fill_Panel.Controls.Add(this.groupLegalInformation);
            this.ControlBase_Fill_Panel.Controls.Add(this.panel1);
            this.ControlBase_Fill_Panel.Controls.Add(this.groupNameAndAddress);
            this.ControlBase_Fill_Panel.Controls.Add(this.panel0);
            this.ControlBase_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.ControlBase_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ControlBase_Fill_Panel.Location = new System.Drawing.Point(0, 47);
            this.ControlBase_Fill_Panel.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.ControlBase_Fill_Panel.Name = "ControlBase_Fill_Panel";
            this.ControlBase_Fill_Panel.Size = new System.Drawing.Size(1296, 1398);
            this.ControlBase_Fill_Panel.TabIndex = 0;
            // 
            // panelMarketResearch
            // 
            this.panelMarketResearch.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.panelMarketResearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelMarketResearch.Location = new System.Drawing.Point(0, 764);
            this.panelMarketResearch.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.panelMarketResearch.Name = "panelMarketResearch";
            this.panelMarketResearch.Size = new System.Drawing.Size(1296, 11);
            this.panelMarketResearch.TabIndex = 14;
            // 
            // groupLicenseInformation
            // 
            this.groupLicenseInformation.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.groupLicenseInformation.Controls.Add(this.ultraExpandableGroupBoxPanel7);
            this.groupLicenseInformation.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupLicenseInformation.Expanded = false;
            this.groupLicenseInformation.ExpandedSize = new System.Drawing.Size(1296, 144);
            this.groupLicenseInformation.Location = new System.Drawing.Point(0, 729);
            this.groupLicenseInformation.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.groupLicenseInformation.Name = "groupLicenseInformation";
            this.groupLicenseInformation.Size = new System.Drawing.Size(1296, 35);
            this.groupLicenseInformation.TabIndex = 12;
            this.groupLicenseInformation.Text = "License Information";
            this.groupLicenseInformation.ExpandedStateChanging += new System.ComponentModel.CancelEventHandler(this.group_ExpandedStateChanging);
            // 
            // ultraExpandableGroupBoxPanel7
            // 
            this.ultraExpandableGroupBoxPanel7.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.ultraExpandableGroupBoxPanel7.Controls.Add(this.licenseInformationControl1);
            this.ultraExpandableGroupBoxPanel7.Location = new System.Drawing.Point(-12727, -12083);
            this.ultraExpandableGroupBoxPanel7.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.ultraExpandableGroupBoxPanel7.Name = "ultraExpandableGroupBoxPanel7";
            this.ultraExpandableGroupBoxPanel7.Size = new System.Drawing.Size(1241, 401);
            this.ultraExpandableGroupBoxPanel7.TabIndex = 0;
            this.ultraExpandableGroupBoxPanel7.Visible = false;
            // 
            // licenseInformationControl1
            // 
            this.licenseInformationControl1.AutoSize = true;
            this.licenseInformationControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.licenseInformationControl1.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.licenseInformationControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.licenseInformationControl1.Dirty = false;
            this.licenseInformationControl1.DisableSaveOnNoAccess = true;
            this.licenseInformationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.licenseInformationControl1.Location = new System.Drawing.Point(0, 0);
            this.licenseInformationControl1.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
            this.licenseInformationControl1.MaximumSize = new System.Drawing.Size(980, 0);
            this.licenseInformationControl1.Name = "licenseInformationControl1";
            this.licenseInformationControl1.Size = new System.Drawing.Size(980, 401);
            this.licenseInformationControl1.TabIndex = 0;
            // 
            // panel0
            // 
            this.panel0.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.panel0.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel0.Location = new System.Drawing.Point(0, 0);
            this.panel0.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.panel0.Name = "panel0";
            this.panel0.Size = new System.Drawing.Size(1296, 11);
            this.panel0.TabIndex = 13;
            // 
            // _ControlBase_Toolbars_Dock_Area_Left
            // 
            this._ControlBase_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ControlBase_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this._ControlBase_Toolbars_Dock_Area_Left.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this._ControlBase_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._ControlBase_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._ControlBase_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 47);
            this._ControlBase_Toolbars_Dock_Area_Left.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this._ControlBase_Toolbars_Dock_Area_Left.Name = "_ControlBase_Toolbars_Dock_Area_Left";
            this._ControlBase_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 1398);
            this._ControlBase_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _ControlBase_Toolbars_Dock_Area_Right
            // 
            this._ControlBase_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ControlBase_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this._ControlBase_Toolbars_Dock_Area_Right.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this._ControlBase_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._ControlBase_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._ControlBase_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(1296, 47);
            this._ControlBase_Toolbars_Dock_Area_Right.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this._ControlBase_Toolbars_Dock_Area_Right.Name = "_ControlBase_Toolbars_Dock_Area_Right";
            this._ControlBase_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 1398);
            this._ControlBase_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _ControlBase_Toolbars_Dock_Area_Top
            // 
            this._ControlBase_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ControlBase_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this._ControlBase_Toolbars_Dock_Area_Top.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this._ControlBase_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._ControlBase_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._ControlBase_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._ControlBase_Toolbars_Dock_Area_Top.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this._ControlBase_Toolbars_Dock_Area_Top.Name = "_ControlBase_Toolbars_Dock_Area_Top";
            this._ControlBase_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(1296, 47);
            this._ControlBase_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _ControlBase_Toolbars_Dock_Area_Bottom
            // 
            this._ControlBase_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ControlBase_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this._ControlBase_Toolbars_Dock_Area_Bottom.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this._ControlBase_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._ControlBase_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._ControlBase_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 1445);
            this._ControlBase_Toolbars_Dock_Area_Bottom.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this._ControlBase_Toolbars_Dock_Area_Bottom.Name = "_ControlBase_Toolbars_Dock_Area_Bottom";
            this._ControlBase_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(1296, 0);
            this._ControlBase_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // CompanyInfoControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(14F, 29F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.DataBindings.DefaultDataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged;
            this.Controls.Add(this.ControlBase_Fill_Panel);
            this.Controls.Add(this._ControlBase_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._ControlBase_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._ControlBase_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this._ControlBase_Toolbars_Dock_Area_Top);
            this.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.Name = "CompanyInfoControl";
            this.Size = new System.Drawing.Size(1296, 1445);
            ((System.ComponentModel.ISupportInitialize)(this.nameAndAddressControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupNameAndAddress)).EndInit();
            this.groupNameAndAddress.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel1.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupPhoneNumbers)).EndInit();
            this.groupPhoneNumbers.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel2.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.phoneNumbersControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupEmailAddresses)).EndInit();
            this.groupEmailAddresses.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanelMarketResearch.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanelMarketResearch.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.emailAddressesControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBankAccounts)).EndInit();
            this.groupBankAccounts.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel5.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bankAccountControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupLegalInformation)).EndInit();
            this.groupLegalInformation.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel6.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.legalCompanyInformationControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
            this.ControlBase_Fill_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupLicenseInformation)).EndInit();
            this.groupLicenseInformation.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel7.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.licenseInformationControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
