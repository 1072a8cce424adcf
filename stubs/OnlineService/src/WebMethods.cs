// The web methods of the stand-in for the online service `Common`, with the names and parameters of the
// proxy's methods. Accounts and company profiles are kept; licences are always refused and the licence
// lists are empty; billing answers unpaid; templates, messages, releases, invoices and orders come from the
// data folder; e-mails and error reports are written into it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Alrato.Common.CommonService;

namespace OnlineService
{
    public class WebMethods
    {
        private readonly DataFolder data;

        public WebMethods(DataFolder data)
        {
            this.data = data;
        }

        private State State
        {
            get { return data.State; }
        }

        #region accounts
        public bool AreCredentialsValid(Credentials credentials)
        {
            return FindAccount(credentials) != null;
        }

        public UserAccountData GetUserAccountData(Credentials credentials)
        {
            return AccountData(SignIn(credentials), null);
        }

        public UserAccountData CreateUserAccount(Credentials credentials, string email)
        {
            email = (email ?? string.Empty).Trim();
            if (!IsEmailAddress(email))
                throw new ServiceFault("InvalidEmailAddress", "The e-mail address is not valid.", "Email", email);
            if (FindAccount(email) != null)
                throw new ServiceFault("EmailIsAlreadyRegistered", "The e-mail address is already registered.", "Email", email);

            var account = new Account { Id = ++State.LastAccountId, Email = email, Password = NewPassword() };
            State.Accounts.Add(account);
            data.SaveState();
            SendPassword(account, "Your new account");
            return AccountData(account, null);
        }

        public void PasswordForgotten(Credentials credentials)
        {
            var account = FindAccount(credentials.Email);
            if (account == null)
                throw new ServiceFault("EmailIsNotRegistered", "The e-mail address is not registered.", "Email", credentials.Email);
            SendPassword(account, "Your password");
        }

        private void SendPassword(Account account, string subject)
        {
            data.Write("mail", ".xml", new EmailMessage {
                Recipients = account.Email,
                Subject = subject,
                Body = "E-mail: " + account.Email + "\nPassword: " + account.Password
            });
        }
        #endregion

        #region company profiles
        public CompanyProfileData CreateCompanyProfile(Credentials credentials, string countryCode, string name, string address1, string address2, string postalCode, string city, string telephone, string email, string organisationNumber)
        {
            var account = SignIn(credentials);
            if (!string.IsNullOrEmpty(organisationNumber))
            {
                var other = State.Profiles.Find(p => p.OrganisationNumber == organisationNumber);
                if (other != null)
                    throw new ServiceFault("OrganisationNumberAlreadyExists", "The organisation number is already registered.",
                        "OrganisationNumber", organisationNumber, "Email", FindAccount(other.AccountId).Email, "CompanyName", other.Name);
            }

            var profile = new Profile {
                Number = ++State.LastProfileNumber, AccountId = account.Id, CountryCode = countryCode, Name = name,
                Address1 = address1, Address2 = address2, PostalCode = postalCode, City = city, Telephone = telephone,
                Email = email, OrganisationNumber = organisationNumber
            };
            State.Profiles.Add(profile);
            data.SaveState();
            return ProfileData(profile, account);
        }

        public CompanyProfileData GetCompanyProfileData(Credentials credentials, int companyProfileNumber)
        {
            var account = SignIn(credentials);
            return ProfileData(OwnProfile(account, companyProfileNumber), account);
        }

        public string GetCompanyProfileEmailAccount(Credentials credentials, int companyProfileNumber)
        {
            var profile = State.Profiles.Find(p => p.Number == companyProfileNumber);
            return profile == null ? null : FindAccount(profile.AccountId).Email;
        }

        public bool ChangeCompanyProfile(Credentials credentials, int customerNumber, string companyName, string address1, string address2, string postalCode, string city)
        {
            var profile = OwnProfile(SignIn(credentials), customerNumber);
            profile.Name = companyName;
            profile.Address1 = address1;
            profile.Address2 = address2;
            profile.PostalCode = postalCode;
            profile.City = city;
            data.SaveState();
            return true;
        }

        public bool UpdateVatNumber(Credentials credentials, int customerNumber, string vatNumber)
        {
            OwnProfile(SignIn(credentials), customerNumber).VatNumber = vatNumber;
            data.SaveState();
            return true;
        }
        #endregion

        #region licences (always refused)
        public LicenseTemplateData[] GetAvailableLicenseTemplates(Credentials credentials, int customerNumber, FsProduct product)
        {
            OwnProfile(SignIn(credentials), customerNumber);
            return Templates();
        }

        public LicenseData RequestLicenseEx(Credentials credentials, int customerNumber, long licenseTemplateId, Address address, PaymentInfo paymentInfo)
        {
            return Refuse(credentials, customerNumber, licenseTemplateId);
        }

        public LicenseData RequestLicense(Credentials credentials, int customerNumber, long licenseTemplateId, string comments)
        {
            return Refuse(credentials, customerNumber, licenseTemplateId);
        }

        /// <summary>Every licence request is refused; the request is noted, so a second one is answered as already requested.</summary>
        private LicenseData Refuse(Credentials credentials, int customerNumber, long licenseTemplateId)
        {
            OwnProfile(SignIn(credentials), customerNumber);
            var template = Array.Find(Templates(), t => t.Id == licenseTemplateId);
            if (template == null)
                throw new ServiceFault("LicenseTemplateNotFound", "The license template was not found.");
            var alreadyRequested = State.LicenseRequests.Exists(r => r.CustomerNumber == customerNumber && r.TemplateId == licenseTemplateId);
            State.LicenseRequests.Add(new LicenseRequest { CustomerNumber = customerNumber, TemplateId = licenseTemplateId, Requested = DateTime.Now });
            data.SaveState();
            throw new ServiceFault("LicenseIsDenied", "The license is denied.",
                "Trial", template.Trial.ToString(), "AlreadyRequested", alreadyRequested.ToString());
        }

        private LicenseTemplateData[] Templates()
        {
            var templates = data.Read<LicenseTemplateData[]>("templates.xml") ?? new LicenseTemplateData[0];
            foreach (var template in templates)
                template.LinkingId = NewLinkingId();
            return templates;
        }
        #endregion

        #region billing (everything is unpaid)
        public bool HasInvoices(Credentials credentials, int customerNumber, bool unpaidOnly)
        {
            return GetInvoices(credentials, customerNumber, unpaidOnly).Length > 0;
        }

        public InvoiceData[] GetInvoices(Credentials credentials, int customerNumber, bool unpaidOnly)
        {
            OwnProfile(SignIn(credentials), customerNumber);
            var invoices = new List<InvoiceData>();
            foreach (var report in data.ReadCustomerFiles("invoices", customerNumber))
                invoices.Add(new InvoiceData { LinkingId = NewLinkingId(), Report = report });
            return invoices.ToArray();
        }

        public bool HasOrders(Credentials credentials, int customerNumber, bool unhandledOnly)
        {
            OwnProfile(SignIn(credentials), customerNumber);
            return data.ReadCustomerFiles("orders", customerNumber).Count > 0;
        }
        #endregion

        #region messages, releases, e-mail, errors
        public CustomerMessageData[] GetCustomerMessages(Credentials credentials, DateTime cutDate)
        {
            SignIn(credentials);
            var messages = data.Read<CustomerMessageData[]>("customer-messages.xml") ?? new CustomerMessageData[0];
            return Array.FindAll(messages, m => m.MessageDate > cutDate);
        }

        public ProductMessageData[] GetProductMessages(Credentials credentials, int majorVersion, int minorVersion, int buildNumber, int revision, DateTime cutDate)
        {
            var messages = data.Read<ProductMessageData[]>("product-messages.xml") ?? new ProductMessageData[0];
            return Array.FindAll(messages, m => m.MessageDate > cutDate);
        }

        /// <summary>The caller's release, with the newest package of a later release of the same product to upgrade to (releases.xml).</summary>
        public ProductReleaseData GetProductReleaseData(Credentials credentials, int majorVersion, int minorVersion, int buildNumber, int revision)
        {
            var product = credentials == null ? default(FsProduct) : credentials.Product;
            var current = new Version(majorVersion, minorVersion, buildNumber, revision);
            ProductReleasePackageData newest = null;
            foreach (var package in data.Read<ProductReleasePackageData[]>("releases.xml") ?? new ProductReleasePackageData[0])
            {
                var release = package.ProductRelease;
                if (release == null || release.Product != product || Version(release) <= current)
                    continue;
                if (newest == null || Version(release) > Version(newest.ProductRelease))
                    newest = package;
            }
            if (newest != null)
            {
                newest.LinkingId = NewLinkingId();
                newest.ProductRelease.LinkingId = NewLinkingId();
            }
            return new ProductReleaseData {
                LinkingId = NewLinkingId(), Product = product, MajorVersion = majorVersion, MinorVersion = minorVersion,
                BuildNumber = buildNumber, Revision = revision, AutoUpgradeTo = newest
            };
        }

        private static Version Version(ProductReleaseData release)
        {
            return new Version(release.MajorVersion, release.MinorVersion, release.BuildNumber, release.Revision);
        }

        public void SendEmail(Credentials credentials, EmailMessage message)
        {
            SignIn(credentials);
            data.Write("mail", ".xml", message);
        }

        public void RegisterError(FsProduct product, int majorVersion, int minorVersion, int buildNumber, int revision, string error)
        {
            data.Write("errors", ".txt", string.Format("Product: {0}\nVersion: {1}.{2}.{3}.{4}\n\n{5}\n",
                product, majorVersion, minorVersion, buildNumber, revision, error));
        }
        #endregion

        #region helpers
        private Account FindAccount(string email)
        {
            return State.Accounts.Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        private Account FindAccount(int id)
        {
            return State.Accounts.Find(a => a.Id == id);
        }

        private Account FindAccount(Credentials credentials)
        {
            if (credentials == null)
                return null;
            var account = FindAccount(credentials.Email);
            return account != null && account.Password == credentials.Password ? account : null;
        }

        private Account SignIn(Credentials credentials)
        {
            var account = FindAccount(credentials);
            if (account == null)
                throw new ServiceFault("InvalidCredentials", "The e-mail address or the password is wrong.");
            return account;
        }

        private Profile OwnProfile(Account account, int number)
        {
            var profile = State.Profiles.Find(p => p.Number == number && p.AccountId == account.Id);
            if (profile == null)
                throw new ServiceFault("FsUserMessage", "Unknown company profile.") { Text = "The company profile " + number + " does not belong to this account." };
            return profile;
        }

        private int lastLinkingId;

        private int NewLinkingId()
        {
            return ++lastLinkingId;
        }

        /// <summary>
        /// The account with its company profiles. An object occurs in full once per answer; a second
        /// occurrence is a linked copy with the same LinkingId (the account inside its profiles, and the
        /// profile <paramref name="sent"/> that is already in the answer).
        /// </summary>
        private UserAccountData AccountData(Account account, CompanyProfileData sent)
        {
            var result = new UserAccountData { LinkingId = NewLinkingId(), UserAccountID = account.Id, Email = account.Email, Password = account.Password };
            var linkedAccount = new UserAccountData { LinkingId = result.LinkingId, IsLinked = true };
            var profiles = new List<CompanyProfileData>();
            foreach (var profile in State.Profiles)
                if (profile.AccountId == account.Id)
                    profiles.Add(sent != null && sent.Number == profile.Number
                        ? new CompanyProfileData { LinkingId = sent.LinkingId, IsLinked = true }
                        : ProfileFields(profile, linkedAccount));
            result.CompanyProfiles = profiles.ToArray();
            return result;
        }

        private CompanyProfileData ProfileData(Profile profile, Account account)
        {
            var result = ProfileFields(profile, null);
            result.UserAccount = AccountData(account, result);
            return result;
        }

        private CompanyProfileData ProfileFields(Profile profile, UserAccountData account)
        {
            return new CompanyProfileData {
                LinkingId = NewLinkingId(), Number = profile.Number, Name = profile.Name, Address1 = profile.Address1,
                Address2 = profile.Address2, PostalCode = profile.PostalCode, City = profile.City,
                Country = new CountryData { LinkingId = NewLinkingId(), CountryCode = profile.CountryCode },
                Telephone = profile.Telephone, Email = profile.Email, OrganisationNumber = profile.OrganisationNumber,
                UserAccount = account, Licenses = new LicenseData[0]
            };
        }

        private static bool IsEmailAddress(string email)
        {
            var at = email.IndexOf('@');
            return at > 0 && at == email.LastIndexOf('@') && email.IndexOf('.', at) > at + 1 && !email.EndsWith(".") && email.IndexOf(' ') < 0;
        }

        private static string NewPassword()
        {
            const string letters = "abcdefghjkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var bytes = new byte[10];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            var password = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                password[i] = letters[bytes[i] % letters.Length];
            return new string(password);
        }
        #endregion
    }
}
