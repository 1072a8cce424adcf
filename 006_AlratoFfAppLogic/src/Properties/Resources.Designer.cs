namespace Alrato.Ff.App.Logic.Properties {
    /// <summary>
    ///   En stærkt typet ressourceklasse til søgning efter lokaliserede strenge mv..
    /// </summary>
    // Denne klasse blev genereret af klassen StronglyTypedResourceBuilder
    // via et værktøj, f.eks. ResGen eller Visual Studio.
    // Hvis De vil have medlemmerne føjet eller fjernet, skal Deres .ResX-fil redigeres,
    // og derefter skal ResGen køres igen.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Viser den cache-lagrede ResourceManager-instans, der er brugt af denne klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alrato.Ff.App.Logic.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Tilsidesætter den aktuelle tråds CurrentUICulture-egenskab for alle
        ///   opslag af ressourcer ved hjælp af denne stærkt indtastede ressourceklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AccountEntryStatus_Cancelled {
            get {
                return ResourceManager.GetString("AccountEntryStatus_Cancelled", resourceCulture);
            }
        }
        
        public static string AccountEntryStatus_Closed {
            get {
                return ResourceManager.GetString("AccountEntryStatus_Closed", resourceCulture);
            }
        }
        
        public static string AccountEntryStatus_Draft {
            get {
                return ResourceManager.GetString("AccountEntryStatus_Draft", resourceCulture);
            }
        }
        
        public static string AccountEntryStatus_Open {
            get {
                return ResourceManager.GetString("AccountEntryStatus_Open", resourceCulture);
            }
        }
        
        public static string AlreadyCheckingForUpgrades {
            get {
                return ResourceManager.GetString("AlreadyCheckingForUpgrades", resourceCulture);
            }
        }
        
        public static string AnErrorOccured {
            get {
                return ResourceManager.GetString("AnErrorOccured", resourceCulture);
            }
        }
        
        public static string AppendItems_NoDocumentsAvailable {
            get {
                return ResourceManager.GetString("AppendItems_NoDocumentsAvailable", resourceCulture);
            }
        }
        
        public static string AppendItems_NoDocumentsAvailableHeader {
            get {
                return ResourceManager.GetString("AppendItems_NoDocumentsAvailableHeader", resourceCulture);
            }
        }
        
        public static string ApplicationErrorAndTermination {
            get {
                return ResourceManager.GetString("ApplicationErrorAndTermination", resourceCulture);
            }
        }
        
        public static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        public static string ApplicationTitlePattern {
            get {
                return ResourceManager.GetString("ApplicationTitlePattern", resourceCulture);
            }
        }
        
        public static string BackupFileExtension {
            get {
                return ResourceManager.GetString("BackupFileExtension", resourceCulture);
            }
        }
        
        public static string BackupFileFormat {
            get {
                return ResourceManager.GetString("BackupFileFormat", resourceCulture);
            }
        }
        
        public static string BackupHeader {
            get {
                return ResourceManager.GetString("BackupHeader", resourceCulture);
            }
        }
        
        public static string BackupQuestion {
            get {
                return ResourceManager.GetString("BackupQuestion", resourceCulture);
            }
        }
        
        public static string BackupToolError {
            get {
                return ResourceManager.GetString("BackupToolError", resourceCulture);
            }
        }
        
        public static string CannotConnectToGalsarixSoftware {
            get {
                return ResourceManager.GetString("CannotConnectToGalsarixSoftware", resourceCulture);
            }
        }
        
        public static string CheckForUpgradesError {
            get {
                return ResourceManager.GetString("CheckForUpgradesError", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteObjectText {
            get {
                return ResourceManager.GetString("ConfirmDeleteObjectText", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteObjectTitel {
            get {
                return ResourceManager.GetString("ConfirmDeleteObjectTitel", resourceCulture);
            }
        }
        
        public static string ConfirmExitApplication {
            get {
                return ResourceManager.GetString("ConfirmExitApplication", resourceCulture);
            }
        }
        
        public static string CorrectionEntryQuestion {
            get {
                return ResourceManager.GetString("CorrectionEntryQuestion", resourceCulture);
            }
        }
        
        public static string CouldNotBackupDb {
            get {
                return ResourceManager.GetString("CouldNotBackupDb", resourceCulture);
            }
        }
        
        public static string CouldNotMoveDbToNetwork {
            get {
                return ResourceManager.GetString("CouldNotMoveDbToNetwork", resourceCulture);
            }
        }
        
        public static string CouldNotRestoreBackup {
            get {
                return ResourceManager.GetString("CouldNotRestoreBackup", resourceCulture);
            }
        }
        
        public static string CreateCorrectionEntryOnClosingItems {
            get {
                return ResourceManager.GetString("CreateCorrectionEntryOnClosingItems", resourceCulture);
            }
        }
        
        public static string CreateReminderCaption {
            get {
                return ResourceManager.GetString("CreateReminderCaption", resourceCulture);
            }
        }
        
        public static string CreateReminderText {
            get {
                return ResourceManager.GetString("CreateReminderText", resourceCulture);
            }
        }
        
        public static string DatabaseIsOpenedInNewerVersion {
            get {
                return ResourceManager.GetString("DatabaseIsOpenedInNewerVersion", resourceCulture);
            }
        }
        
        public static string DatabaseRegisteredAsDefaultDb {
            get {
                return ResourceManager.GetString("DatabaseRegisteredAsDefaultDb", resourceCulture);
            }
        }
        
        public static string DefaultCellPhoneName {
            get {
                return ResourceManager.GetString("DefaultCellPhoneName", resourceCulture);
            }
        }
        
        public static string DefaultDatabasePath {
            get {
                return ResourceManager.GetString("DefaultDatabasePath", resourceCulture);
            }
        }
        
        public static string DefaultTelefaxName {
            get {
                return ResourceManager.GetString("DefaultTelefaxName", resourceCulture);
            }
        }
        
        public static string DisposingErrorException {
            get {
                return ResourceManager.GetString("DisposingErrorException", resourceCulture);
            }
        }
        
        public static string DocumentCostSummaryCaption {
            get {
                return ResourceManager.GetString("DocumentCostSummaryCaption", resourceCulture);
            }
        }
        
        public static string DocumentLockedBecauseOfStatus {
            get {
                return ResourceManager.GetString("DocumentLockedBecauseOfStatus", resourceCulture);
            }
        }
        
        public static string DocumentLockedBecuaseOfClosingEntry {
            get {
                return ResourceManager.GetString("DocumentLockedBecuaseOfClosingEntry", resourceCulture);
            }
        }
        
        public static string DocumentStatus_Cancelled {
            get {
                return ResourceManager.GetString("DocumentStatus_Cancelled", resourceCulture);
            }
        }
        
        public static string DocumentStatus_NotSent {
            get {
                return ResourceManager.GetString("DocumentStatus_NotSent", resourceCulture);
            }
        }
        
        public static string DocumentStatus_Sent {
            get {
                return ResourceManager.GetString("DocumentStatus_Sent", resourceCulture);
            }
        }
        
        public static string DocumentStatus_SentElectronically {
            get {
                return ResourceManager.GetString("DocumentStatus_SentElectronically", resourceCulture);
            }
        }
        
        public static string EmailAlreadyRegistered {
            get {
                return ResourceManager.GetString("EmailAlreadyRegistered", resourceCulture);
            }
        }
        
        public static string EmailNotRegistered {
            get {
                return ResourceManager.GetString("EmailNotRegistered", resourceCulture);
            }
        }
        
        public static string ErrorCouldNotBeReportedMessage {
            get {
                return ResourceManager.GetString("ErrorCouldNotBeReportedMessage", resourceCulture);
            }
        }
        
        public static string ErrorCouldNotBeReportedTitle {
            get {
                return ResourceManager.GetString("ErrorCouldNotBeReportedTitle", resourceCulture);
            }
        }
        
        public static string ErrorReportedMessage {
            get {
                return ResourceManager.GetString("ErrorReportedMessage", resourceCulture);
            }
        }
        
        public static string ErrorReportedTitle {
            get {
                return ResourceManager.GetString("ErrorReportedTitle", resourceCulture);
            }
        }
        
        public static string ExcelCurrencyFormat {
            get {
                return ResourceManager.GetString("ExcelCurrencyFormat", resourceCulture);
            }
        }
        
        public static string ExcelFiles {
            get {
                return ResourceManager.GetString("ExcelFiles", resourceCulture);
            }
        }
        
        public static string ExportCustomersAdr1 {
            get {
                return ResourceManager.GetString("ExportCustomersAdr1", resourceCulture);
            }
        }
        
        public static string ExportCustomersAdr2 {
            get {
                return ResourceManager.GetString("ExportCustomersAdr2", resourceCulture);
            }
        }
        
        public static string ExportCustomersAdr3 {
            get {
                return ResourceManager.GetString("ExportCustomersAdr3", resourceCulture);
            }
        }
        
        public static string ExportCustomersAdrCity {
            get {
                return ResourceManager.GetString("ExportCustomersAdrCity", resourceCulture);
            }
        }
        
        public static string ExportCustomersAdrCountry {
            get {
                return ResourceManager.GetString("ExportCustomersAdrCountry", resourceCulture);
            }
        }
        
        public static string ExportCustomersAdrPostalCode {
            get {
                return ResourceManager.GetString("ExportCustomersAdrPostalCode", resourceCulture);
            }
        }
        
        public static string ExportCustomersAdrVatZone {
            get {
                return ResourceManager.GetString("ExportCustomersAdrVatZone", resourceCulture);
            }
        }
        
        public static string ExportCustomersBillingAdrPrefix {
            get {
                return ResourceManager.GetString("ExportCustomersBillingAdrPrefix", resourceCulture);
            }
        }
        
        public static string ExportCustomersContactPerson {
            get {
                return ResourceManager.GetString("ExportCustomersContactPerson", resourceCulture);
            }
        }
        
        public static string ExportCustomersDeliveryAdrPrefix {
            get {
                return ResourceManager.GetString("ExportCustomersDeliveryAdrPrefix", resourceCulture);
            }
        }
        
        public static string ExportCustomersEmails {
            get {
                return ResourceManager.GetString("ExportCustomersEmails", resourceCulture);
            }
        }
        
        public static string ExportCustomersFileName {
            get {
                return ResourceManager.GetString("ExportCustomersFileName", resourceCulture);
            }
        }
        
        public static string ExportCustomersFilter {
            get {
                return ResourceManager.GetString("ExportCustomersFilter", resourceCulture);
            }
        }
        
        public static string ExportCustomersName {
            get {
                return ResourceManager.GetString("ExportCustomersName", resourceCulture);
            }
        }
        
        public static string ExportCustomersNumber {
            get {
                return ResourceManager.GetString("ExportCustomersNumber", resourceCulture);
            }
        }
        
        public static string ExportCustomersPhoneNumbers {
            get {
                return ResourceManager.GetString("ExportCustomersPhoneNumbers", resourceCulture);
            }
        }
        
        public static string ExportCustomersSalutation {
            get {
                return ResourceManager.GetString("ExportCustomersSalutation", resourceCulture);
            }
        }
        
        public static string ExportCustomersTitle {
            get {
                return ResourceManager.GetString("ExportCustomersTitle", resourceCulture);
            }
        }
        
        public static string ExportCustomersVatNumber {
            get {
                return ResourceManager.GetString("ExportCustomersVatNumber", resourceCulture);
            }
        }
        
        public static string ExportExcelNo {
            get {
                return ResourceManager.GetString("ExportExcelNo", resourceCulture);
            }
        }
        
        public static string ExportExcelYes {
            get {
                return ResourceManager.GetString("ExportExcelYes", resourceCulture);
            }
        }
        
        public static string ExportJournalClosingEntries {
            get {
                return ResourceManager.GetString("ExportJournalClosingEntries", resourceCulture);
            }
        }
        
        public static string ExportJournalCustomerName {
            get {
                return ResourceManager.GetString("ExportJournalCustomerName", resourceCulture);
            }
        }
        
        public static string ExportJournalCustomerNumber {
            get {
                return ResourceManager.GetString("ExportJournalCustomerNumber", resourceCulture);
            }
        }
        
        public static string ExportJournalDate {
            get {
                return ResourceManager.GetString("ExportJournalDate", resourceCulture);
            }
        }
        
        public static string ExportJournalDateDue {
            get {
                return ResourceManager.GetString("ExportJournalDateDue", resourceCulture);
            }
        }
        
        public static string ExportJournalDocumentNumber {
            get {
                return ResourceManager.GetString("ExportJournalDocumentNumber", resourceCulture);
            }
        }
        
        public static string ExportJournalDocumenType {
            get {
                return ResourceManager.GetString("ExportJournalDocumenType", resourceCulture);
            }
        }
        
        public static string ExportJournalGrossTotal {
            get {
                return ResourceManager.GetString("ExportJournalGrossTotal", resourceCulture);
            }
        }
        
        public static string ExportJournalNetTotal {
            get {
                return ResourceManager.GetString("ExportJournalNetTotal", resourceCulture);
            }
        }
        
        public static string ExportJournalReminder {
            get {
                return ResourceManager.GetString("ExportJournalReminder", resourceCulture);
            }
        }
        
        public static string ExportJournalStatus {
            get {
                return ResourceManager.GetString("ExportJournalStatus", resourceCulture);
            }
        }
        
        public static string ExportJournalVatTotal {
            get {
                return ResourceManager.GetString("ExportJournalVatTotal", resourceCulture);
            }
        }
        
        public static string ExportProductsCode {
            get {
                return ResourceManager.GetString("ExportProductsCode", resourceCulture);
            }
        }
        
        public static string ExportProductsDescription {
            get {
                return ResourceManager.GetString("ExportProductsDescription", resourceCulture);
            }
        }
        
        public static string ExportProductsUnit {
            get {
                return ResourceManager.GetString("ExportProductsUnit", resourceCulture);
            }
        }
        
        public static string ExportProductsUnitCost {
            get {
                return ResourceManager.GetString("ExportProductsUnitCost", resourceCulture);
            }
        }
        
        public static string ExportProductsUnitCostGross {
            get {
                return ResourceManager.GetString("ExportProductsUnitCostGross", resourceCulture);
            }
        }
        
        public static string ExportProductsUnitPrice {
            get {
                return ResourceManager.GetString("ExportProductsUnitPrice", resourceCulture);
            }
        }
        
        public static string ExportProductsUnitPriceGross {
            get {
                return ResourceManager.GetString("ExportProductsUnitPriceGross", resourceCulture);
            }
        }
        
        public static string ExportProductsVatGroup {
            get {
                return ResourceManager.GetString("ExportProductsVatGroup", resourceCulture);
            }
        }
        
        public static string FailedToLoadPictureMessage {
            get {
                return ResourceManager.GetString("FailedToLoadPictureMessage", resourceCulture);
            }
        }
        
        public static string FailedToLoadPluginException {
            get {
                return ResourceManager.GetString("FailedToLoadPluginException", resourceCulture);
            }
        }
        
        public static string GalsarixFakturaDatabase {
            get {
                return ResourceManager.GetString("GalsarixFakturaDatabase", resourceCulture);
            }
        }
        
        public static string GalsarixFakturaSQLDatabase {
            get {
                return ResourceManager.GetString("GalsarixFakturaSQLDatabase", resourceCulture);
            }
        }
        
        public static string GalsarixFakturaTitle {
            get {
                return ResourceManager.GetString("GalsarixFakturaTitle", resourceCulture);
            }
        }
        
        public static string FillOutCompanyNameAndAddress {
            get {
                return ResourceManager.GetString("FillOutCompanyNameAndAddress", resourceCulture);
            }
        }
        
        public static string InitializeApplication {
            get {
                return ResourceManager.GetString("InitializeApplication", resourceCulture);
            }
        }
        
        public static string InitOpenApplication {
            get {
                return ResourceManager.GetString("InitOpenApplication", resourceCulture);
            }
        }
        
        public static string InvalidCredentials {
            get {
                return ResourceManager.GetString("InvalidCredentials", resourceCulture);
            }
        }
        
        public static string InvalidEmailAddress {
            get {
                return ResourceManager.GetString("InvalidEmailAddress", resourceCulture);
            }
        }
        
        public static string InvalidPrinterExceptionMessage {
            get {
                return ResourceManager.GetString("InvalidPrinterExceptionMessage", resourceCulture);
            }
        }
        
        public static string LicenseAccessDenied {
            get {
                return ResourceManager.GetString("LicenseAccessDenied", resourceCulture);
            }
        }
        
        public static string LicenseAlreadyRequested {
            get {
                return ResourceManager.GetString("LicenseAlreadyRequested", resourceCulture);
            }
        }
        
        public static string LicenseConfirmationUrl {
            get {
                return ResourceManager.GetString("LicenseConfirmationUrl", resourceCulture);
            }
        }
        
        public static string LicenseIsExpiredMessage {
            get {
                return ResourceManager.GetString("LicenseIsExpiredMessage", resourceCulture);
            }
        }
        
        public static string LicenseTemplateNotAvailable {
            get {
                return ResourceManager.GetString("LicenseTemplateNotAvailable", resourceCulture);
            }
        }
        
        public static string LogoAlignment_Center {
            get {
                return ResourceManager.GetString("LogoAlignment_Center", resourceCulture);
            }
        }
        
        public static string LogoAlignment_Hidden {
            get {
                return ResourceManager.GetString("LogoAlignment_Hidden", resourceCulture);
            }
        }
        
        public static string LogoAlignment_Left {
            get {
                return ResourceManager.GetString("LogoAlignment_Left", resourceCulture);
            }
        }
        
        public static string LogoAlignment_Right {
            get {
                return ResourceManager.GetString("LogoAlignment_Right", resourceCulture);
            }
        }
        
        public static string NameAndAddressChangeNeedsVerification {
            get {
                return ResourceManager.GetString("NameAndAddressChangeNeedsVerification", resourceCulture);
            }
        }
        
        public static string NewCreditNoteText {
            get {
                return ResourceManager.GetString("NewCreditNoteText", resourceCulture);
            }
        }
        
        public static string NewDeliveryNoteText {
            get {
                return ResourceManager.GetString("NewDeliveryNoteText", resourceCulture);
            }
        }
        
        public static string NewInvoiceText {
            get {
                return ResourceManager.GetString("NewInvoiceText", resourceCulture);
            }
        }
        
        public static string NewPaymentTermsName {
            get {
                return ResourceManager.GetString("NewPaymentTermsName", resourceCulture);
            }
        }
        
        public static string NewPriceListName {
            get {
                return ResourceManager.GetString("NewPriceListName", resourceCulture);
            }
        }
        
        public static string NewQuoteText {
            get {
                return ResourceManager.GetString("NewQuoteText", resourceCulture);
            }
        }
        
        public static string NewReminderTermsName {
            get {
                return ResourceManager.GetString("NewReminderTermsName", resourceCulture);
            }
        }
        
        public static string NewReminderText {
            get {
                return ResourceManager.GetString("NewReminderText", resourceCulture);
            }
        }
        
        public static string NewSalesOrderText {
            get {
                return ResourceManager.GetString("NewSalesOrderText", resourceCulture);
            }
        }
        
        public static string NewVersionAvailableMessage {
            get {
                return ResourceManager.GetString("NewVersionAvailableMessage", resourceCulture);
            }
        }
        
        public static string NewVersionDownloadedMessage {
            get {
                return ResourceManager.GetString("NewVersionDownloadedMessage", resourceCulture);
            }
        }
        
        public static string NewVersionMessageTitle {
            get {
                return ResourceManager.GetString("NewVersionMessageTitle", resourceCulture);
            }
        }
        
        public static string NoAvailableUpgrades {
            get {
                return ResourceManager.GetString("NoAvailableUpgrades", resourceCulture);
            }
        }
        
        public static string NoLicenseTemplatesAvailableMessage {
            get {
                return ResourceManager.GetString("NoLicenseTemplatesAvailableMessage", resourceCulture);
            }
        }
        
        public static string ObjectIsLocked {
            get {
                return ResourceManager.GetString("ObjectIsLocked", resourceCulture);
            }
        }
        
        public static string OrganisationNumberAlreadyExistsException {
            get {
                return ResourceManager.GetString("OrganisationNumberAlreadyExistsException", resourceCulture);
            }
        }
        
        public static string PaymentNotAllFieldsFilledOut {
            get {
                return ResourceManager.GetString("PaymentNotAllFieldsFilledOut", resourceCulture);
            }
        }
        
        public static string PleaseSpecifyDatabasePath {
            get {
                return ResourceManager.GetString("PleaseSpecifyDatabasePath", resourceCulture);
            }
        }
        
        public static string RegisterNewCompany {
            get {
                return ResourceManager.GetString("RegisterNewCompany", resourceCulture);
            }
        }
        
        public static string RegisterNewLicense {
            get {
                return ResourceManager.GetString("RegisterNewLicense", resourceCulture);
            }
        }
        
        public static string RegistrationFinishedUrl {
            get {
                return ResourceManager.GetString("RegistrationFinishedUrl", resourceCulture);
            }
        }
        
        public static string ReportHeader_CompareYearsGross {
            get {
                return ResourceManager.GetString("ReportHeader_CompareYearsGross", resourceCulture);
            }
        }
        
        public static string ReportHeader_CompareYearsNet {
            get {
                return ResourceManager.GetString("ReportHeader_CompareYearsNet", resourceCulture);
            }
        }
        
        public static string ReportHeader_DetailedTurnover {
            get {
                return ResourceManager.GetString("ReportHeader_DetailedTurnover", resourceCulture);
            }
        }
        
        public static string SendEmailSuccess {
            get {
                return ResourceManager.GetString("SendEmailSuccess", resourceCulture);
            }
        }
        
        public static string SetStatusWarningText {
            get {
                return ResourceManager.GetString("SetStatusWarningText", resourceCulture);
            }
        }
        
        public static string SetStatusWarningTitle {
            get {
                return ResourceManager.GetString("SetStatusWarningTitle", resourceCulture);
            }
        }
        
        public static string SpecifiedDatabaseCannotBeFoundText {
            get {
                return ResourceManager.GetString("SpecifiedDatabaseCannotBeFoundText", resourceCulture);
            }
        }
        
        public static string SpecifiedDatabaseDoesAlreadyExistText {
            get {
                return ResourceManager.GetString("SpecifiedDatabaseDoesAlreadyExistText", resourceCulture);
            }
        }
        
        public static string TrialIsOnlyAvailableOnce {
            get {
                return ResourceManager.GetString("TrialIsOnlyAvailableOnce", resourceCulture);
            }
        }
        
        public static string UpdateIsBeingDownloadedMessage {
            get {
                return ResourceManager.GetString("UpdateIsBeingDownloadedMessage", resourceCulture);
            }
        }
        
        public static string UpgradeQuestion {
            get {
                return ResourceManager.GetString("UpgradeQuestion", resourceCulture);
            }
        }
        
        public static string UserAccountLogin_EmailRegistrationFailed {
            get {
                return ResourceManager.GetString("UserAccountLogin_EmailRegistrationFailed", resourceCulture);
            }
        }
        
        public static string UserAccountLogin_MissingData {
            get {
                return ResourceManager.GetString("UserAccountLogin_MissingData", resourceCulture);
            }
        }
        
        public static string UserAccountLogin_PasswordMissing {
            get {
                return ResourceManager.GetString("UserAccountLogin_PasswordMissing", resourceCulture);
            }
        }
        
        public static string VatMode_Gross {
            get {
                return ResourceManager.GetString("VatMode_Gross", resourceCulture);
            }
        }
        
        public static string VatMode_Net {
            get {
                return ResourceManager.GetString("VatMode_Net", resourceCulture);
            }
        }
        
        public static string VatMode_NoVat {
            get {
                return ResourceManager.GetString("VatMode_NoVat", resourceCulture);
            }
        }
        
        public static string VatNumberNotValid {
            get {
                return ResourceManager.GetString("VatNumberNotValid", resourceCulture);
            }
        }
        
        public static string ViewNotFoundException {
            get {
                return ResourceManager.GetString("ViewNotFoundException", resourceCulture);
            }
        }
        
        public static string WarningMessageCompanyNotChosen {
            get {
                return ResourceManager.GetString("WarningMessageCompanyNotChosen", resourceCulture);
            }
        }
        
        public static string WarningMessageLicenseForCompanyExpires {
            get {
                return ResourceManager.GetString("WarningMessageLicenseForCompanyExpires", resourceCulture);
            }
        }
        
        public static string WarningMessageLicenseNotYetRegistered {
            get {
                return ResourceManager.GetString("WarningMessageLicenseNotYetRegistered", resourceCulture);
            }
        }
        
        public static string WarningMessageNoValidLicense {
            get {
                return ResourceManager.GetString("WarningMessageNoValidLicense", resourceCulture);
            }
        }
        
        public static string WarningMessageOpenOrders {
            get {
                return ResourceManager.GetString("WarningMessageOpenOrders", resourceCulture);
            }
        }
        
        public static string WarningMessageTrialLicenseWillExpire {
            get {
                return ResourceManager.GetString("WarningMessageTrialLicenseWillExpire", resourceCulture);
            }
        }
        
        public static string WarningMessageUnpaidInvoices {
            get {
                return ResourceManager.GetString("WarningMessageUnpaidInvoices", resourceCulture);
            }
        }
        
        public static string Wizard_Back {
            get {
                return ResourceManager.GetString("Wizard_Back", resourceCulture);
            }
        }
        
        public static string Wizard_Next {
            get {
                return ResourceManager.GetString("Wizard_Next", resourceCulture);
            }
        }
        
        public static string WizardCancel {
            get {
                return ResourceManager.GetString("WizardCancel", resourceCulture);
            }
        }
        
        public static string WizardComplete {
            get {
                return ResourceManager.GetString("WizardComplete", resourceCulture);
            }
        }
    }
}
