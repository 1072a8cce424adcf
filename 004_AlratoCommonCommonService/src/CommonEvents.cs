// The completion delegates and event arguments that the proxy `Common`'s *Async methods raise
// (the shapes wsdl.exe generates beside a proxy).
using System;
using System.ComponentModel;

namespace Alrato.Common.CommonService {

    /// <summary>
    /// Operations that return no value complete through this handler with the plain
    /// AsyncCompletedEventArgs, so a handler can read only Error, Cancelled and UserState;
    /// PasswordForgotten, SendEmail and RegisterError below use the same shape.
    /// </summary>
    public delegate void ExposeTypesMethodCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

    /// <summary>
    /// Raised when a GetUserAccountData call ends; the handler reads the account from e.Result,
    /// which throws if the call failed or was cancelled.
    /// </summary>
    public delegate void GetUserAccountDataCompletedEventHandler(object sender, GetUserAccountDataCompletedEventArgs e);

    /// <summary>
    /// Every result-bearing args class in this file repeats one pattern: the constructor keeps the
    /// raw answer array, and Result first checks for failure or cancellation, then casts element 0
    /// to the operation's return type. A new operation is added by copying this shape with its own
    /// return type.
    /// </summary>
    public class GetUserAccountDataCompletedEventArgs : AsyncCompletedEventArgs {
        /// <summary>
        /// The answer values as untyped objects; only index 0 is ever read, so the operation's
        /// return value has to sit at position 0.
        /// </summary>
        private readonly object[] results;

        /// <summary>
        /// Internal, so only code in this assembly creates these args; exception, cancelled and
        /// userState go to the base class, which exposes them as Error, Cancelled and UserState.
        /// </summary>
        internal GetUserAccountDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            // Keeps the array reference it is given, without copying it.
            this.results = results;
        }

        public UserAccountData Result {
            get {
                // RaiseExceptionIfNecessary throws InvalidOperationException when Cancelled is
                // true and TargetInvocationException wrapping Error when the call failed, so a
                // handler that wants no throw should test e.Error and e.Cancelled before touching
                // Result.
                this.RaiseExceptionIfNecessary();
                // For a reference type, a null element comes back as null; an element of another
                // type throws InvalidCastException.
                return ((UserAccountData)(this.results[0]));
            }
        }
    }

    public delegate void GetCompanyProfileDataCompletedEventHandler(object sender, GetCompanyProfileDataCompletedEventArgs e);

    /// <summary>
    /// Same pattern as GetUserAccountDataCompletedEventArgs, returning one company profile.
    /// </summary>
    public class GetCompanyProfileDataCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetCompanyProfileDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public CompanyProfileData Result {
            get {
                this.RaiseExceptionIfNecessary();
                // The profile may reference linked copies that carry only a LinkingId until they
                // are resolved.
                return ((CompanyProfileData)(this.results[0]));
            }
        }
    }

    public delegate void GetCompanyProfileEmailAccountCompletedEventHandler(object sender, GetCompanyProfileEmailAccountCompletedEventArgs e);

    public class GetCompanyProfileEmailAccountCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetCompanyProfileEmailAccountCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The e-mail account is passed back as a string; a null element simply yields null.
        /// </summary>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// CreateCompanyProfile returns the profile as the service stored it, so its values can differ
    /// from the ones sent.
    /// </summary>
    public delegate void CreateCompanyProfileCompletedEventHandler(object sender, CreateCompanyProfileCompletedEventArgs e);

    public class CreateCompanyProfileCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal CreateCompanyProfileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public CompanyProfileData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CompanyProfileData)(this.results[0]));
            }
        }
    }

    public delegate void ChangeCompanyProfileCompletedEventHandler(object sender, ChangeCompanyProfileCompletedEventArgs e);

    public class ChangeCompanyProfileCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal ChangeCompanyProfileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// bool is a value type, so element 0 is unboxed here and has to hold a boxed bool;
        /// unboxing a null element throws NullReferenceException.
        /// </summary>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void GetAvailableLicenseTemplatesCompletedEventHandler(object sender, GetAvailableLicenseTemplatesCompletedEventArgs e);

    public class GetAvailableLicenseTemplatesCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetAvailableLicenseTemplatesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The cast returns the array held in results itself, without copying it, so every reader
        /// of Result shares one array.
        /// </summary>
        public LicenseTemplateData[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LicenseTemplateData[])(this.results[0]));
            }
        }
    }

    public delegate void UpdateVatNumberCompletedEventHandler(object sender, UpdateVatNumberCompletedEventArgs e);

    public class UpdateVatNumberCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal UpdateVatNumberCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Unboxed like the other bool results, so element 0 has to be a boxed bool.
        /// </summary>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// RequestLicenseEx and RequestLicense below both complete with a LicenseData; only their event
    /// types differ.
    /// </summary>
    public delegate void RequestLicenseExCompletedEventHandler(object sender, RequestLicenseExCompletedEventArgs e);

    public class RequestLicenseExCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal RequestLicenseExCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public LicenseData Result {
            get {
                this.RaiseExceptionIfNecessary();
                // The licence comes back with its Key, Template and CompanyProfile as the service
                // filled them in.
                return ((LicenseData)(this.results[0]));
            }
        }
    }

    public delegate void RequestLicenseCompletedEventHandler(object sender, RequestLicenseCompletedEventArgs e);

    public class RequestLicenseCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal RequestLicenseCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public LicenseData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LicenseData)(this.results[0]));
            }
        }
    }

    public delegate void HasInvoicesCompletedEventHandler(object sender, HasInvoicesCompletedEventArgs e);

    public class HasInvoicesCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal HasInvoicesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Read through RaiseExceptionIfNecessary like every Result here, so a failed check throws
        /// rather than reading as false.
        /// </summary>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void HasOrdersCompletedEventHandler(object sender, HasOrdersCompletedEventArgs e);

    public class HasOrdersCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal HasOrdersCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void GetInvoicesCompletedEventHandler(object sender, GetInvoicesCompletedEventArgs e);

    public class GetInvoicesCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetInvoicesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Each InvoiceData carries its report in serialized form in Report.
        /// </summary>
        public InvoiceData[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((InvoiceData[])(this.results[0]));
            }
        }
    }

    /// <summary>
    /// No result, so success shows only as Error being null and Cancelled being false.
    /// </summary>
    public delegate void PasswordForgottenCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

    public delegate void CreateUserAccountCompletedEventHandler(object sender, CreateUserAccountCompletedEventArgs e);

    public class CreateUserAccountCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal CreateUserAccountCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The newly created account, read from element 0 after the failure check.
        /// </summary>
        public UserAccountData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UserAccountData)(this.results[0]));
            }
        }
    }

    public delegate void GetAllCountryDataCompletedEventHandler(object sender, GetAllCountryDataCompletedEventArgs e);

    public class GetAllCountryDataCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetAllCountryDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// An array result: the caller gets the array stored in results, not a copy of it.
        /// </summary>
        public CountryData[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CountryData[])(this.results[0]));
            }
        }
    }

    public delegate void GetProductReleaseDataCompletedEventHandler(object sender, GetProductReleaseDataCompletedEventArgs e);

    public class GetProductReleaseDataCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetProductReleaseDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The release may name an AutoUpgradeTo package, or null when there is none.
        /// </summary>
        public ProductReleaseData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ProductReleaseData)(this.results[0]));
            }
        }
    }

    public delegate void GetProductMessagesCompletedEventHandler(object sender, GetProductMessagesCompletedEventArgs e);

    public class GetProductMessagesCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetProductMessagesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Product messages and the customer messages below share ApplicationMessage as their
        /// content but arrive through separate events.
        /// </summary>
        public ProductMessageData[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ProductMessageData[])(this.results[0]));
            }
        }
    }

    public delegate void GetCustomerMessagesCompletedEventHandler(object sender, GetCustomerMessagesCompletedEventArgs e);

    public class GetCustomerMessagesCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetCustomerMessagesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public CustomerMessageData[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CustomerMessageData[])(this.results[0]));
            }
        }
    }

    public delegate void GetCountryDataCompletedEventHandler(object sender, GetCountryDataCompletedEventArgs e);

    public class GetCountryDataCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal GetCountryDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public CountryData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CountryData)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// SendEmail returns nothing; a failure is visible only through e.Error.
    /// </summary>
    public delegate void SendEmailCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

    public delegate void AreCredentialsValidCompletedEventHandler(object sender, AreCredentialsValidCompletedEventArgs e);

    public class AreCredentialsValidCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;

        internal AreCredentialsValidCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Like the other bool results, element 0 is unboxed; if the call failed,
        /// RaiseExceptionIfNecessary throws instead of returning false.
        /// </summary>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// RegisterError reports nothing back, so handlers can only check Error and Cancelled.
    /// </summary>
    public delegate void RegisterErrorCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
}
