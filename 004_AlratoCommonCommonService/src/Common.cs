using System;
using System.CodeDom;
using Alrato.Common.CommonService;
namespace Alrato.Common.CommonService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CommonSoap", Namespace="http://pridelin.com/Services/Common")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataObjectWrapper))]
    public class Common : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ExposeTypesMethodOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserAccountDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCompanyProfileDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCompanyProfileEmailAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateCompanyProfileOperationCompleted;
        
        private System.Threading.SendOrPostCallback ChangeCompanyProfileOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAvailableLicenseTemplatesOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateVatNumberOperationCompleted;
        
        private System.Threading.SendOrPostCallback RequestLicenseExOperationCompleted;
        
        private System.Threading.SendOrPostCallback RequestLicenseOperationCompleted;
        
        private System.Threading.SendOrPostCallback HasInvoicesOperationCompleted;
        
        private System.Threading.SendOrPostCallback HasOrdersOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetInvoicesOperationCompleted;
        
        private System.Threading.SendOrPostCallback PasswordForgottenOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateUserAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllCountryDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetProductReleaseDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetProductMessagesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCustomerMessagesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCountryDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendEmailOperationCompleted;
        
        private System.Threading.SendOrPostCallback AreCredentialsValidOperationCompleted;
        
        private System.Threading.SendOrPostCallback RegisterErrorOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public Common() {
            this.Url = "http://services.pridelin.com/Services/Common.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event ExposeTypesMethodCompletedEventHandler ExposeTypesMethodCompleted;
        
        public event GetUserAccountDataCompletedEventHandler GetUserAccountDataCompleted;
        
        public event GetCompanyProfileDataCompletedEventHandler GetCompanyProfileDataCompleted;
        
        public event GetCompanyProfileEmailAccountCompletedEventHandler GetCompanyProfileEmailAccountCompleted;
        
        public event CreateCompanyProfileCompletedEventHandler CreateCompanyProfileCompleted;
        
        public event ChangeCompanyProfileCompletedEventHandler ChangeCompanyProfileCompleted;
        
        public event GetAvailableLicenseTemplatesCompletedEventHandler GetAvailableLicenseTemplatesCompleted;
        
        public event UpdateVatNumberCompletedEventHandler UpdateVatNumberCompleted;
        
        public event RequestLicenseExCompletedEventHandler RequestLicenseExCompleted;
        
        public event RequestLicenseCompletedEventHandler RequestLicenseCompleted;
        
        public event HasInvoicesCompletedEventHandler HasInvoicesCompleted;
        
        public event HasOrdersCompletedEventHandler HasOrdersCompleted;
        
        public event GetInvoicesCompletedEventHandler GetInvoicesCompleted;
        
        public event PasswordForgottenCompletedEventHandler PasswordForgottenCompleted;
        
        public event CreateUserAccountCompletedEventHandler CreateUserAccountCompleted;
        
        public event GetAllCountryDataCompletedEventHandler GetAllCountryDataCompleted;
        
        public event GetProductReleaseDataCompletedEventHandler GetProductReleaseDataCompleted;
        
        public event GetProductMessagesCompletedEventHandler GetProductMessagesCompleted;
        
        public event GetCustomerMessagesCompletedEventHandler GetCustomerMessagesCompleted;
        
        public event GetCountryDataCompletedEventHandler GetCountryDataCompleted;
        
        public event SendEmailCompletedEventHandler SendEmailCompleted;
        
        public event AreCredentialsValidCompletedEventHandler AreCredentialsValidCompleted;
        
        public event RegisterErrorCompletedEventHandler RegisterErrorCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/ExposeTypesMethod", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ExposeTypesMethod(DirectDebitPayment ddp, CurrencyData currency) {
            this.Invoke("ExposeTypesMethod", new object[] {
                        ddp,
                        currency});
        }
        
        public void ExposeTypesMethodAsync(DirectDebitPayment ddp, CurrencyData currency) {
            this.ExposeTypesMethodAsync(ddp, currency, null);
        }
        
        public void ExposeTypesMethodAsync(DirectDebitPayment ddp, CurrencyData currency, object userState) {
            if ((this.ExposeTypesMethodOperationCompleted == null)) {
                this.ExposeTypesMethodOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExposeTypesMethodOperationCompleted);
            }
            this.InvokeAsync("ExposeTypesMethod", new object[] {
                        ddp,
                        currency}, this.ExposeTypesMethodOperationCompleted, userState);
        }
        
        private void OnExposeTypesMethodOperationCompleted(object arg) {
            if ((this.ExposeTypesMethodCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ExposeTypesMethodCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetUserAccountData", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserAccountData GetUserAccountData(Credentials credentials) {
            object[] results = this.Invoke("GetUserAccountData", new object[] {
                        credentials});
            return ((UserAccountData)(results[0]));
        }
        
        public void GetUserAccountDataAsync(Credentials credentials) {
            this.GetUserAccountDataAsync(credentials, null);
        }
        
        public void GetUserAccountDataAsync(Credentials credentials, object userState) {
            if ((this.GetUserAccountDataOperationCompleted == null)) {
                this.GetUserAccountDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserAccountDataOperationCompleted);
            }
            this.InvokeAsync("GetUserAccountData", new object[] {
                        credentials}, this.GetUserAccountDataOperationCompleted, userState);
        }
        
        private void OnGetUserAccountDataOperationCompleted(object arg) {
            if ((this.GetUserAccountDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserAccountDataCompleted(this, new GetUserAccountDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetCompanyProfileData", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CompanyProfileData GetCompanyProfileData(Credentials credentials, int companyProfileNumber) {
            object[] results = this.Invoke("GetCompanyProfileData", new object[] {
                        credentials,
                        companyProfileNumber});
            return ((CompanyProfileData)(results[0]));
        }
        
        public void GetCompanyProfileDataAsync(Credentials credentials, int companyProfileNumber) {
            this.GetCompanyProfileDataAsync(credentials, companyProfileNumber, null);
        }
        
        public void GetCompanyProfileDataAsync(Credentials credentials, int companyProfileNumber, object userState) {
            if ((this.GetCompanyProfileDataOperationCompleted == null)) {
                this.GetCompanyProfileDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCompanyProfileDataOperationCompleted);
            }
            this.InvokeAsync("GetCompanyProfileData", new object[] {
                        credentials,
                        companyProfileNumber}, this.GetCompanyProfileDataOperationCompleted, userState);
        }
        
        private void OnGetCompanyProfileDataOperationCompleted(object arg) {
            if ((this.GetCompanyProfileDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCompanyProfileDataCompleted(this, new GetCompanyProfileDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetCompanyProfileEmailAccount", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCompanyProfileEmailAccount(Credentials credentials, int companyProfileNumber) {
            object[] results = this.Invoke("GetCompanyProfileEmailAccount", new object[] {
                        credentials,
                        companyProfileNumber});
            return ((string)(results[0]));
        }
        
        public void GetCompanyProfileEmailAccountAsync(Credentials credentials, int companyProfileNumber) {
            this.GetCompanyProfileEmailAccountAsync(credentials, companyProfileNumber, null);
        }
        
        public void GetCompanyProfileEmailAccountAsync(Credentials credentials, int companyProfileNumber, object userState) {
            if ((this.GetCompanyProfileEmailAccountOperationCompleted == null)) {
                this.GetCompanyProfileEmailAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCompanyProfileEmailAccountOperationCompleted);
            }
            this.InvokeAsync("GetCompanyProfileEmailAccount", new object[] {
                        credentials,
                        companyProfileNumber}, this.GetCompanyProfileEmailAccountOperationCompleted, userState);
        }
        
        private void OnGetCompanyProfileEmailAccountOperationCompleted(object arg) {
            if ((this.GetCompanyProfileEmailAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCompanyProfileEmailAccountCompleted(this, new GetCompanyProfileEmailAccountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/CreateCompanyProfile", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CompanyProfileData CreateCompanyProfile(Credentials credentials, string countryCode, string name, string address1, string address2, string postalCode, string city, string telephone, string email, string organisationNumber) {
            object[] results = this.Invoke("CreateCompanyProfile", new object[] {
                        credentials,
                        countryCode,
                        name,
                        address1,
                        address2,
                        postalCode,
                        city,
                        telephone,
                        email,
                        organisationNumber});
            return ((CompanyProfileData)(results[0]));
        }
        
        public void CreateCompanyProfileAsync(Credentials credentials, string countryCode, string name, string address1, string address2, string postalCode, string city, string telephone, string email, string organisationNumber) {
            this.CreateCompanyProfileAsync(credentials, countryCode, name, address1, address2, postalCode, city, telephone, email, organisationNumber, null);
        }
        
        public void CreateCompanyProfileAsync(Credentials credentials, string countryCode, string name, string address1, string address2, string postalCode, string city, string telephone, string email, string organisationNumber, object userState) {
            if ((this.CreateCompanyProfileOperationCompleted == null)) {
                this.CreateCompanyProfileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateCompanyProfileOperationCompleted);
            }
            this.InvokeAsync("CreateCompanyProfile", new object[] {
                        credentials,
                        countryCode,
                        name,
                        address1,
                        address2,
                        postalCode,
                        city,
                        telephone,
                        email,
                        organisationNumber}, this.CreateCompanyProfileOperationCompleted, userState);
        }
        
        private void OnCreateCompanyProfileOperationCompleted(object arg) {
            if ((this.CreateCompanyProfileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateCompanyProfileCompleted(this, new CreateCompanyProfileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/ChangeCompanyProfile", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ChangeCompanyProfile(Credentials credentials, int customerNumber, string companyName, string address1, string address2, string postalCode, string city) {
            object[] results = this.Invoke("ChangeCompanyProfile", new object[] {
                        credentials,
                        customerNumber,
                        companyName,
                        address1,
                        address2,
                        postalCode,
                        city});
            return ((bool)(results[0]));
        }
        
        public void ChangeCompanyProfileAsync(Credentials credentials, int customerNumber, string companyName, string address1, string address2, string postalCode, string city) {
            this.ChangeCompanyProfileAsync(credentials, customerNumber, companyName, address1, address2, postalCode, city, null);
        }
        
        public void ChangeCompanyProfileAsync(Credentials credentials, int customerNumber, string companyName, string address1, string address2, string postalCode, string city, object userState) {
            if ((this.ChangeCompanyProfileOperationCompleted == null)) {
                this.ChangeCompanyProfileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnChangeCompanyProfileOperationCompleted);
            }
            this.InvokeAsync("ChangeCompanyProfile", new object[] {
                        credentials,
                        customerNumber,
                        companyName,
                        address1,
                        address2,
                        postalCode,
                        city}, this.ChangeCompanyProfileOperationCompleted, userState);
        }
        
        private void OnChangeCompanyProfileOperationCompleted(object arg) {
            if ((this.ChangeCompanyProfileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ChangeCompanyProfileCompleted(this, new ChangeCompanyProfileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetAvailableLicenseTemplates", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LicenseTemplateData[] GetAvailableLicenseTemplates(Credentials credentials, int customerNumber, FsProduct product) {
            object[] results = this.Invoke("GetAvailableLicenseTemplates", new object[] {
                        credentials,
                        customerNumber,
                        product});
            return ((LicenseTemplateData[])(results[0]));
        }
        
        public void GetAvailableLicenseTemplatesAsync(Credentials credentials, int customerNumber, FsProduct product) {
            this.GetAvailableLicenseTemplatesAsync(credentials, customerNumber, product, null);
        }
        
        public void GetAvailableLicenseTemplatesAsync(Credentials credentials, int customerNumber, FsProduct product, object userState) {
            if ((this.GetAvailableLicenseTemplatesOperationCompleted == null)) {
                this.GetAvailableLicenseTemplatesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAvailableLicenseTemplatesOperationCompleted);
            }
            this.InvokeAsync("GetAvailableLicenseTemplates", new object[] {
                        credentials,
                        customerNumber,
                        product}, this.GetAvailableLicenseTemplatesOperationCompleted, userState);
        }
        
        private void OnGetAvailableLicenseTemplatesOperationCompleted(object arg) {
            if ((this.GetAvailableLicenseTemplatesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAvailableLicenseTemplatesCompleted(this, new GetAvailableLicenseTemplatesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/UpdateVatNumber", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateVatNumber(Credentials credentials, int customerNumber, string vatNumber) {
            object[] results = this.Invoke("UpdateVatNumber", new object[] {
                        credentials,
                        customerNumber,
                        vatNumber});
            return ((bool)(results[0]));
        }
        
        public void UpdateVatNumberAsync(Credentials credentials, int customerNumber, string vatNumber) {
            this.UpdateVatNumberAsync(credentials, customerNumber, vatNumber, null);
        }
        
        public void UpdateVatNumberAsync(Credentials credentials, int customerNumber, string vatNumber, object userState) {
            if ((this.UpdateVatNumberOperationCompleted == null)) {
                this.UpdateVatNumberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateVatNumberOperationCompleted);
            }
            this.InvokeAsync("UpdateVatNumber", new object[] {
                        credentials,
                        customerNumber,
                        vatNumber}, this.UpdateVatNumberOperationCompleted, userState);
        }
        
        private void OnUpdateVatNumberOperationCompleted(object arg) {
            if ((this.UpdateVatNumberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateVatNumberCompleted(this, new UpdateVatNumberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/RequestLicenseEx", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LicenseData RequestLicenseEx(Credentials credentials, int customerNumber, long licenseTemplateId, Address address, PaymentInfo paymentInfo) {
            object[] results = this.Invoke("RequestLicenseEx", new object[] {
                        credentials,
                        customerNumber,
                        licenseTemplateId,
                        address,
                        paymentInfo});
            return ((LicenseData)(results[0]));
        }
        
        public void RequestLicenseExAsync(Credentials credentials, int customerNumber, long licenseTemplateId, Address address, PaymentInfo paymentInfo) {
            this.RequestLicenseExAsync(credentials, customerNumber, licenseTemplateId, address, paymentInfo, null);
        }
        
        public void RequestLicenseExAsync(Credentials credentials, int customerNumber, long licenseTemplateId, Address address, PaymentInfo paymentInfo, object userState) {
            if ((this.RequestLicenseExOperationCompleted == null)) {
                this.RequestLicenseExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRequestLicenseExOperationCompleted);
            }
            this.InvokeAsync("RequestLicenseEx", new object[] {
                        credentials,
                        customerNumber,
                        licenseTemplateId,
                        address,
                        paymentInfo}, this.RequestLicenseExOperationCompleted, userState);
        }
        
        private void OnRequestLicenseExOperationCompleted(object arg) {
            if ((this.RequestLicenseExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RequestLicenseExCompleted(this, new RequestLicenseExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/RequestLicense", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LicenseData RequestLicense(Credentials credentials, int customerNumber, long licenseTemplateId, string comments) {
            object[] results = this.Invoke("RequestLicense", new object[] {
                        credentials,
                        customerNumber,
                        licenseTemplateId,
                        comments});
            return ((LicenseData)(results[0]));
        }
        
        public void RequestLicenseAsync(Credentials credentials, int customerNumber, long licenseTemplateId, string comments) {
            this.RequestLicenseAsync(credentials, customerNumber, licenseTemplateId, comments, null);
        }
        
        public void RequestLicenseAsync(Credentials credentials, int customerNumber, long licenseTemplateId, string comments, object userState) {
            if ((this.RequestLicenseOperationCompleted == null)) {
                this.RequestLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRequestLicenseOperationCompleted);
            }
            this.InvokeAsync("RequestLicense", new object[] {
                        credentials,
                        customerNumber,
                        licenseTemplateId,
                        comments}, this.RequestLicenseOperationCompleted, userState);
        }
        
        private void OnRequestLicenseOperationCompleted(object arg) {
            if ((this.RequestLicenseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RequestLicenseCompleted(this, new RequestLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/HasInvoices", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool HasInvoices(Credentials credentials, int customerNumber, bool unpaidOnly) {
            object[] results = this.Invoke("HasInvoices", new object[] {
                        credentials,
                        customerNumber,
                        unpaidOnly});
            return ((bool)(results[0]));
        }
        
        public void HasInvoicesAsync(Credentials credentials, int customerNumber, bool unpaidOnly) {
            this.HasInvoicesAsync(credentials, customerNumber, unpaidOnly, null);
        }
        
        public void HasInvoicesAsync(Credentials credentials, int customerNumber, bool unpaidOnly, object userState) {
            if ((this.HasInvoicesOperationCompleted == null)) {
                this.HasInvoicesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHasInvoicesOperationCompleted);
            }
            this.InvokeAsync("HasInvoices", new object[] {
                        credentials,
                        customerNumber,
                        unpaidOnly}, this.HasInvoicesOperationCompleted, userState);
        }
        
        private void OnHasInvoicesOperationCompleted(object arg) {
            if ((this.HasInvoicesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HasInvoicesCompleted(this, new HasInvoicesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/HasOrders", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool HasOrders(Credentials credentials, int customerNumber, bool unhandledOnly) {
            object[] results = this.Invoke("HasOrders", new object[] {
                        credentials,
                        customerNumber,
                        unhandledOnly});
            return ((bool)(results[0]));
        }
        
        public void HasOrdersAsync(Credentials credentials, int customerNumber, bool unhandledOnly) {
            this.HasOrdersAsync(credentials, customerNumber, unhandledOnly, null);
        }
        
        public void HasOrdersAsync(Credentials credentials, int customerNumber, bool unhandledOnly, object userState) {
            if ((this.HasOrdersOperationCompleted == null)) {
                this.HasOrdersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHasOrdersOperationCompleted);
            }
            this.InvokeAsync("HasOrders", new object[] {
                        credentials,
                        customerNumber,
                        unhandledOnly}, this.HasOrdersOperationCompleted, userState);
        }
        
        private void OnHasOrdersOperationCompleted(object arg) {
            if ((this.HasOrdersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HasOrdersCompleted(this, new HasOrdersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetInvoices", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InvoiceData[] GetInvoices(Credentials credentials, int customerNumber, bool unpaidOnly) {
            object[] results = this.Invoke("GetInvoices", new object[] {
                        credentials,
                        customerNumber,
                        unpaidOnly});
            return ((InvoiceData[])(results[0]));
        }
        
        public void GetInvoicesAsync(Credentials credentials, int customerNumber, bool unpaidOnly) {
            this.GetInvoicesAsync(credentials, customerNumber, unpaidOnly, null);
        }
        
        public void GetInvoicesAsync(Credentials credentials, int customerNumber, bool unpaidOnly, object userState) {
            if ((this.GetInvoicesOperationCompleted == null)) {
                this.GetInvoicesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInvoicesOperationCompleted);
            }
            this.InvokeAsync("GetInvoices", new object[] {
                        credentials,
                        customerNumber,
                        unpaidOnly}, this.GetInvoicesOperationCompleted, userState);
        }
        
        private void OnGetInvoicesOperationCompleted(object arg) {
            if ((this.GetInvoicesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInvoicesCompleted(this, new GetInvoicesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/PasswordForgotten", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PasswordForgotten(Credentials credentials) {
            this.Invoke("PasswordForgotten", new object[] {
                        credentials});
        }
        
        public void PasswordForgottenAsync(Credentials credentials) {
            this.PasswordForgottenAsync(credentials, null);
        }
        
        public void PasswordForgottenAsync(Credentials credentials, object userState) {
            if ((this.PasswordForgottenOperationCompleted == null)) {
                this.PasswordForgottenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPasswordForgottenOperationCompleted);
            }
            this.InvokeAsync("PasswordForgotten", new object[] {
                        credentials}, this.PasswordForgottenOperationCompleted, userState);
        }
        
        private void OnPasswordForgottenOperationCompleted(object arg) {
            if ((this.PasswordForgottenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PasswordForgottenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/CreateUserAccount", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserAccountData CreateUserAccount(Credentials credentials, string email) {
            object[] results = this.Invoke("CreateUserAccount", new object[] {
                        credentials,
                        email});
            return ((UserAccountData)(results[0]));
        }
        
        public void CreateUserAccountAsync(Credentials credentials, string email) {
            this.CreateUserAccountAsync(credentials, email, null);
        }
        
        public void CreateUserAccountAsync(Credentials credentials, string email, object userState) {
            if ((this.CreateUserAccountOperationCompleted == null)) {
                this.CreateUserAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateUserAccountOperationCompleted);
            }
            this.InvokeAsync("CreateUserAccount", new object[] {
                        credentials,
                        email}, this.CreateUserAccountOperationCompleted, userState);
        }
        
        private void OnCreateUserAccountOperationCompleted(object arg) {
            if ((this.CreateUserAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateUserAccountCompleted(this, new CreateUserAccountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetAllCountryData", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CountryData[] GetAllCountryData(Credentials credentials) {
            object[] results = this.Invoke("GetAllCountryData", new object[] {
                        credentials});
            return ((CountryData[])(results[0]));
        }
        
        public void GetAllCountryDataAsync(Credentials credentials) {
            this.GetAllCountryDataAsync(credentials, null);
        }
        
        public void GetAllCountryDataAsync(Credentials credentials, object userState) {
            if ((this.GetAllCountryDataOperationCompleted == null)) {
                this.GetAllCountryDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllCountryDataOperationCompleted);
            }
            this.InvokeAsync("GetAllCountryData", new object[] {
                        credentials}, this.GetAllCountryDataOperationCompleted, userState);
        }
        
        private void OnGetAllCountryDataOperationCompleted(object arg) {
            if ((this.GetAllCountryDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllCountryDataCompleted(this, new GetAllCountryDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetProductReleaseData", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProductReleaseData GetProductReleaseData(Credentials credentials, int majorVersion, int minorVersion, int buildNumber, int revision) {
            object[] results = this.Invoke("GetProductReleaseData", new object[] {
                        credentials,
                        majorVersion,
                        minorVersion,
                        buildNumber,
                        revision});
            return ((ProductReleaseData)(results[0]));
        }
        
        public void GetProductReleaseDataAsync(Credentials credentials, int majorVersion, int minorVersion, int buildNumber, int revision) {
            this.GetProductReleaseDataAsync(credentials, majorVersion, minorVersion, buildNumber, revision, null);
        }
        
        public void GetProductReleaseDataAsync(Credentials credentials, int majorVersion, int minorVersion, int buildNumber, int revision, object userState) {
            if ((this.GetProductReleaseDataOperationCompleted == null)) {
                this.GetProductReleaseDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProductReleaseDataOperationCompleted);
            }
            this.InvokeAsync("GetProductReleaseData", new object[] {
                        credentials,
                        majorVersion,
                        minorVersion,
                        buildNumber,
                        revision}, this.GetProductReleaseDataOperationCompleted, userState);
        }
        
        private void OnGetProductReleaseDataOperationCompleted(object arg) {
            if ((this.GetProductReleaseDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetProductReleaseDataCompleted(this, new GetProductReleaseDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetProductMessages", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProductMessageData[] GetProductMessages(Credentials credentials, int majorVersion, int minorVersion, int buildNumber, int revision, System.DateTime cutDate) {
            object[] results = this.Invoke("GetProductMessages", new object[] {
                        credentials,
                        majorVersion,
                        minorVersion,
                        buildNumber,
                        revision,
                        cutDate});
            return ((ProductMessageData[])(results[0]));
        }
        
        public void GetProductMessagesAsync(Credentials credentials, int majorVersion, int minorVersion, int buildNumber, int revision, System.DateTime cutDate) {
            this.GetProductMessagesAsync(credentials, majorVersion, minorVersion, buildNumber, revision, cutDate, null);
        }
        
        public void GetProductMessagesAsync(Credentials credentials, int majorVersion, int minorVersion, int buildNumber, int revision, System.DateTime cutDate, object userState) {
            if ((this.GetProductMessagesOperationCompleted == null)) {
                this.GetProductMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProductMessagesOperationCompleted);
            }
            this.InvokeAsync("GetProductMessages", new object[] {
                        credentials,
                        majorVersion,
                        minorVersion,
                        buildNumber,
                        revision,
                        cutDate}, this.GetProductMessagesOperationCompleted, userState);
        }
        
        private void OnGetProductMessagesOperationCompleted(object arg) {
            if ((this.GetProductMessagesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetProductMessagesCompleted(this, new GetProductMessagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetCustomerMessages", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerMessageData[] GetCustomerMessages(Credentials credentials, System.DateTime cutDate) {
            object[] results = this.Invoke("GetCustomerMessages", new object[] {
                        credentials,
                        cutDate});
            return ((CustomerMessageData[])(results[0]));
        }
        
        public void GetCustomerMessagesAsync(Credentials credentials, System.DateTime cutDate) {
            this.GetCustomerMessagesAsync(credentials, cutDate, null);
        }
        
        public void GetCustomerMessagesAsync(Credentials credentials, System.DateTime cutDate, object userState) {
            if ((this.GetCustomerMessagesOperationCompleted == null)) {
                this.GetCustomerMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCustomerMessagesOperationCompleted);
            }
            this.InvokeAsync("GetCustomerMessages", new object[] {
                        credentials,
                        cutDate}, this.GetCustomerMessagesOperationCompleted, userState);
        }
        
        private void OnGetCustomerMessagesOperationCompleted(object arg) {
            if ((this.GetCustomerMessagesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCustomerMessagesCompleted(this, new GetCustomerMessagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/GetCountryData", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CountryData GetCountryData(Credentials credentials, string countryCode) {
            object[] results = this.Invoke("GetCountryData", new object[] {
                        credentials,
                        countryCode});
            return ((CountryData)(results[0]));
        }
        
        public void GetCountryDataAsync(Credentials credentials, string countryCode) {
            this.GetCountryDataAsync(credentials, countryCode, null);
        }
        
        public void GetCountryDataAsync(Credentials credentials, string countryCode, object userState) {
            if ((this.GetCountryDataOperationCompleted == null)) {
                this.GetCountryDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCountryDataOperationCompleted);
            }
            this.InvokeAsync("GetCountryData", new object[] {
                        credentials,
                        countryCode}, this.GetCountryDataOperationCompleted, userState);
        }
        
        private void OnGetCountryDataOperationCompleted(object arg) {
            if ((this.GetCountryDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCountryDataCompleted(this, new GetCountryDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/SendEmail", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendEmail(Credentials credentials, EmailMessage message) {
            this.Invoke("SendEmail", new object[] {
                        credentials,
                        message});
        }
        
        public void SendEmailAsync(Credentials credentials, EmailMessage message) {
            this.SendEmailAsync(credentials, message, null);
        }
        
        public void SendEmailAsync(Credentials credentials, EmailMessage message, object userState) {
            if ((this.SendEmailOperationCompleted == null)) {
                this.SendEmailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendEmailOperationCompleted);
            }
            this.InvokeAsync("SendEmail", new object[] {
                        credentials,
                        message}, this.SendEmailOperationCompleted, userState);
        }
        
        private void OnSendEmailOperationCompleted(object arg) {
            if ((this.SendEmailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendEmailCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/AreCredentialsValid", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AreCredentialsValid(Credentials credentials) {
            object[] results = this.Invoke("AreCredentialsValid", new object[] {
                        credentials});
            return ((bool)(results[0]));
        }
        
        public void AreCredentialsValidAsync(Credentials credentials) {
            this.AreCredentialsValidAsync(credentials, null);
        }
        
        public void AreCredentialsValidAsync(Credentials credentials, object userState) {
            if ((this.AreCredentialsValidOperationCompleted == null)) {
                this.AreCredentialsValidOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAreCredentialsValidOperationCompleted);
            }
            this.InvokeAsync("AreCredentialsValid", new object[] {
                        credentials}, this.AreCredentialsValidOperationCompleted, userState);
        }
        
        private void OnAreCredentialsValidOperationCompleted(object arg) {
            if ((this.AreCredentialsValidCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AreCredentialsValidCompleted(this, new AreCredentialsValidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pridelin.com/Services/Common/RegisterError", RequestNamespace="http://pridelin.com/Services/Common", ResponseNamespace="http://pridelin.com/Services/Common", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RegisterError(FsProduct product, int majorVersion, int minorVersion, int buildNumber, int revision, string error) {
            this.Invoke("RegisterError", new object[] {
                        product,
                        majorVersion,
                        minorVersion,
                        buildNumber,
                        revision,
                        error});
        }
        
        public void RegisterErrorAsync(FsProduct product, int majorVersion, int minorVersion, int buildNumber, int revision, string error) {
            this.RegisterErrorAsync(product, majorVersion, minorVersion, buildNumber, revision, error, null);
        }
        
        public void RegisterErrorAsync(FsProduct product, int majorVersion, int minorVersion, int buildNumber, int revision, string error, object userState) {
            if ((this.RegisterErrorOperationCompleted == null)) {
                this.RegisterErrorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRegisterErrorOperationCompleted);
            }
            this.InvokeAsync("RegisterError", new object[] {
                        product,
                        majorVersion,
                        minorVersion,
                        buildNumber,
                        revision,
                        error}, this.RegisterErrorOperationCompleted, userState);
        }
        
        private void OnRegisterErrorOperationCompleted(object arg) {
            if ((this.RegisterErrorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RegisterErrorCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
