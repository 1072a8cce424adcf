/*
 * Connects the local DataObjects.NET session to the remote Common service for accounts, company
 * profiles and licenses. Remote calls go through the lazily configured static Server proxy.
 * Returned wrapper graphs pass through LinkWrappers so that repeated objects become one shared
 * instance. The results are then stored or matched locally: accounts by UserAccountID or email,
 * profiles by number, licenses by key. Most remote calls route failures through ConvertException,
 * which turns known web and SOAP faults into domain exceptions and rethrows anything else
 * unchanged.
 */
namespace Alrato.Ff.Core.Services
{
    using DataObjects.NET;
    using DataObjects.NET.Attributes;

    using Entities;
    using Localization;

    using Exceptions;

    using Data;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using Alrato.Common.CommonService;
    using Address = Alrato.Common.CommonService.Address;
    using Alrato.Common.Exceptions;
    using Alrato.Common.UrlLocator;
    using Alrato.Common;
    using System.Net;
    using System.Web.Services.Protocols;
    using Alrato.Ff.Core.Exceptions;

    public abstract class OnlineService : DataService
    {
        /// <summary>
        /// Both proxies are configured together on the first Server access; after that, Server
        /// hands out the secure one whenever its URL is non-empty.
        /// </summary>
        private static readonly Common secureServer = new Common();
        private static readonly Common unsecuredServer = new Common();
        private static readonly UrlLocator urlLocator = new UrlLocator();
        /// <summary>
        /// Read and written only under the lock on urlLocator, and set to true only after both
        /// proxy URLs have been assigned.
        /// </summary>
        private static bool initialized;

        /// <summary>
        /// A fresh lookup of the CreationService from the current Session on each access; Lookup
        /// below works the same way for LookupService.
        /// </summary>
        [Transactional(TransactionMode.External)]
        protected CreationService Create
        {
            get { return Session.GetService<CreationService>(); }
        }

        [Transactional(TransactionMode.External)]
        protected LookupService Lookup
        {
            get { return Session.GetService<LookupService>(); }
        }

        [Transactional(TransactionMode.External)]
        public static Common Server
        {
            get
            {
                // The static urlLocator doubles as the lock object, so concurrent first callers
                // read the locator only once and no caller sees a half-configured proxy pair.
                lock (urlLocator)
                {
                    if (!initialized)
                    {
                        unsecuredServer.Url = urlLocator.GetUnsecuredCommonUrl();
                        secureServer.Url = urlLocator.GetSecuredCommonUrl();
                        initialized = true;
                    }
                }

                // For example, if GetSecuredCommonUrl produced an empty or null URL, every later
                // call goes to the unsecured proxy instead.
                if (!string.IsNullOrEmpty(secureServer.Url))
                    return secureServer;

                return unsecuredServer;
            }
        }

        #region GetFsAccounts()
        public virtual List<FsAccount> GetFsAccounts()
        {
            // Returns every locally stored account sorted by Email, copied into a new list that
            // the caller can change freely.
            var accounts = Session.CreateQuery("Select FsAccount Order By {Email}").Execute();
            return new List<FsAccount>(accounts.CastEnumerable<FsAccount>());
        }
        #endregion

	    #region FindFsAccountLocally()
        public virtual FsAccount FindFsAccountLocally(string email)
        {
            var query = Session.CreateQuery("Select FsAccount Where {Email} = @email");
            query.Parameters.Add("@email", email);
            var accounts = query.Execute();

            // Null covers both no match and several matches, so duplicate emails in the local
            // store behave like an unknown email.
            if (accounts.Count != 1)
                return null;

            return (FsAccount)accounts[0];
        }
        #endregion

        #region FindFsAccountLocally()
        public virtual FsAccount FindFsAccountLocally(int userAccountID)
        {
            var query = Session.CreateQuery("Select FsAccount Where {UserAccountID} = @id");
            query.Parameters.Add("@id", userAccountID);
            var accounts = query.Execute();

            // Same rule as the email overload: anything other than exactly one row for the
            // UserAccountID yields null.
            if (accounts.Count != 1)
                return null;

            return (FsAccount)accounts[0];
        }
        #endregion

        #region IsLicenseKeyValid

        /// <summary>
        /// Resolves the key against the caller's identifier without storing anything. Only the
        /// validity flag and the product are checked here, so an expired key still counts as valid,
        /// unlike in RegisterLicenseKey. The other out values are discarded.
        /// </summary>
        public virtual bool IsLicenseKeyValid(string key, string uniqueIdentifier)
        {
            FsProduct product;
            bool isTrial, isConcurrentUser;
            int organisationNumber;
            DateTime validFrom,
                     validUntil;
            var isKeyValid = LicenseKey.ResolveKey(key, uniqueIdentifier, false, out product, out isTrial, out isConcurrentUser, out organisationNumber, out validFrom, out validUntil);

            return isKeyValid && product == FsProduct.FinanceForAndroid;
        }
        #endregion

	    #region RegisterLicenseKey()

        /// <summary>
        /// Registers a license key and gets details about the it.
        /// </summary>
        /// <param name="key"> </param>
        /// <param name="postalCode">Will be used when resolving the key, so the values postal code and company name must match</param>
        /// <param name="name">Will be used when resolving the key, so the values postal code and company name must match</param>
        /// <param name="orgNumber"> </param>
        public virtual License RegisterLicenseKey(Country country, string key, string name, string postalCode, string orgNumber)
        {
            // Delegates to the full overload with a null account, so both overloads follow the
            // same lookup-or-create path.
            return this.RegisterLicenseKey(country, null, key, name, postalCode, orgNumber);
        }

        /// <summary>
        /// Registers a license key and gets details about the it.
        /// </summary>
        /// <param name="fsAccount"></param>
        /// <param name="key"> </param>
        /// <param name="postalCode">Will be used when resolving the key, so the values postal code and company name must match</param>
        /// <param name="name">Will be used when resolving the key, so the values postal code and company name must match</param>
        /// <param name="orgNumber"> </param>
        public virtual License RegisterLicenseKey(Country country, FsAccount fsAccount, string key, string name, string postalCode, string orgNumber)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (name == null)
                throw new ArgumentNullException("name");

            // A key that is already stored is returned as is, before any resolving. Registering
            // the same key again therefore gives back the existing License, and for it the name
            // and postal code are not checked.
            var query = Session.CreateQuery("Select License Where {Key} = " + Session.Utils.QuoteString(key));
            var registeredKeys = query.Execute();

            if (registeredKeys.Count > 0)
                return (License) registeredKeys[0];

            FsProduct product;
            bool isTrial,
                 isConcurrentUser;
            int organisationNumber;
            DateTime validFrom,
                     validUntil;

            // The identifier built from name and postal code takes part in resolving the key, so
            // the key only resolves when these values match the ones it was issued for.
            var uniqueIdentifier = GetUniqueIdentifier(name, postalCode);

            var isKeyValid = LicenseKey.ResolveKey(key, uniqueIdentifier, false, out product, out isTrial, out isConcurrentUser, out organisationNumber, out validFrom, out validUntil);

            License license;

            // All three conditions must hold. A key whose validUntil is today still passes, while
            // one that ended yesterday, belongs to another product or fails to resolve makes the
            // method return null.
            if (isKeyValid && product == FsProduct.FinanceForAndroid && validUntil >= DateTime.Today)
            {
                // The profile lookup, profile creation and license creation all run inside the
                // disabler's using scope, which is disposed even if one of them throws.
                using (CreateSecurityDisabler())
                {
                    // The organisation number decoded from the key selects the company profile. A
                    // new profile is created only when none with that number exists, using the
                    // given country and name.
                    var companyProfile = Lookup.CompanyProfile(organisationNumber);

                    if (companyProfile == null)
                        companyProfile = Create.CompanyProfile(country, organisationNumber, name);

                    license = Create.License(companyProfile, validFrom, validUntil, isConcurrentUser, isTrial, uniqueIdentifier, key);
                }
            }
            else
                return null;

            return license;
        }

        public static string GetUniqueIdentifier(string name, string postalCode)
        {
            // The postal code is trimmed and joined with a pipe to the normalized company name;
            // for example, " 1234 " gives "1234|" followed by the normalized name.
            return postalCode.Trim() + "|" + LicenseKey.NormalizeCompanyName(name);
        }
        #endregion

	    #region GetCompanyProfiles
        public virtual List<CompanyProfile> GetCompanyProfiles()
        {
            // Materialises all profiles into a list sized from the query count, so
            // UpdateAllLicenses iterates over a snapshot rather than over the live query result.
            var query = Session.CreateQuery("Select CompanyProfile");
            var companyProfiles = query.Execute();

            var list = new List<CompanyProfile>(companyProfiles.Count);

            foreach (CompanyProfile companyProfile in companyProfiles)
                list.Add(companyProfile);

            return list;
        }
        #endregion

        #region GetReleaseData
        public static ProductReleaseData GetReleaseData()
        {
            try
            {
                // The running version's four components are sent with the shared product-only
                // credentials. A null result skips linking and is returned as null.
                var version = DataConnectionBase.CurrentVersion;
                var productReleaseData = Server.GetProductReleaseData(SharedCredentials, version.Major, version.Minor, version.Build, version.Revision);

                if (productReleaseData != null)
                    LinkWrappers(productReleaseData);

                return productReleaseData;
            }
            catch (Exception ex)
            {
                // ConvertException returns the same instance for unrecognised errors. In that case
                // the bare throw rethrows the original and keeps its stack trace, while recognised
                // errors are thrown as the new domain exception.
                var knownException = ConvertException(ex);
                if (knownException != ex)
                    throw knownException;
                throw;
            }
        }
        #endregion

        #region UpdateLicenses
        /// <summary>
        /// Updates all licenses in all company profiles.
        /// </summary>
        public virtual void UpdateLicenses(CompanyProfile cp)
        {
            try
            {
                // A profile without an FsAccount has no credentials to query the server with, so
                // it is left unchanged without any error.
                if (cp.FsAccount == null)
                    return;

                // The server's profile data is applied to the local profile first. Then every
                // license key the server lists is run through RegisterLicenseKey, which returns
                // the stored License for keys already known and creates one for new valid keys.
                var cpData = Server.GetCompanyProfileData(cp.FsAccount.GetCredentials(), cp.Number);
                cp.UseLicenseDependentData(cpData);

                var registeredLicenses = new List<License>();

                // Registration uses the local profile's name and postal code. A key that fails the
                // checks in RegisterLicenseKey adds null to the list. The loop that follows walks
                // cp.Licenses backwards, so removing entry i cannot shift entries not yet visited.
                // Any local license not found in the registered list is removed.
                foreach (LicenseData licenseData in cpData.Licenses)
                    registeredLicenses.Add(this.RegisterLicenseKey(cp.Country, cp.FsAccount, licenseData.Key, cp.Name, cp.Address.PostalCode, cpData.OrganisationNumber));

                // remove licenses that are no longer valid
                for (int i = cp.Licenses.Count - 1; i >= 0; i--)
                    if (!registeredLicenses.Contains(cp.Licenses[i]))
                        cp.Licenses[i].Remove();
            }
            catch (Exception ex)
            {
                var knownException = ConvertException(ex);
                if (knownException != ex)
                    throw knownException;
                throw;
            }
        }

        /// <summary>
        /// The whole pass runs in one required transaction. An InvalidCredentialsException from one
        /// profile is swallowed so that the remaining profiles still get updated. Any other
        /// exception leaves the loop and propagates.
        /// </summary>
        [Transactional(TransactionMode.Required)]
        public virtual void UpdateAllLicenses()
        {
            foreach (var cp in GetCompanyProfiles())
            {
                try
                {
                    UpdateLicenses(cp);
                }
                catch (InvalidCredentialsException)
                {
                    // if email/userloginkey is not matching
                    // then the licenses will not be updated
                }
            }
        }
        #endregion

	    public virtual LicenseData TryGetTestLicense(CompanyProfile cp)
        {
            LicenseTemplateData licenseTemplateData = null;

            // Asks the server for the templates available to this profile's account and number for
            // the FinanceForAndroid product.
            foreach (LicenseTemplateData ln in Server.GetAvailableLicenseTemplates(cp.FsAccount.GetCredentials(), cp.Number, FsProduct.FinanceForAndroid))
            {
                // Only free trial templates are candidates. For example, of a free trial ending
                // sooner, a free trial ending later and a paid trial, the second one is chosen.
                if (ln.Trial && ln.Price == 0)
                {
                    // The strict comparison keeps the first of several templates that end at the
                    // same time.
                    if (licenseTemplateData == null || ln.ValidUntilCalculated > licenseTemplateData.ValidUntilCalculated)
                        licenseTemplateData = ln;
                }
            }

            if (licenseTemplateData == null)
                return null;

            // The chosen template is requested with no address and no payment info. That overload
            // also registers the resulting key locally.
            return RequestLicense(cp, licenseTemplateData.Id, null, null);
        }

        #region PasswordForgotten()
        public virtual void PasswordForgotten(string email)
        {
            try
            {
                // SharedCredentials builds a new object on each get, so setting Email here changes
                // no other caller's credentials.
                var credentials = SharedCredentials;
                credentials.Email = email;

                Server.PasswordForgotten(credentials);
            }
            catch (Exception ex)
            {
                var knownException = ConvertException(ex);
                if (knownException != ex)
                    throw knownException;
                throw;
            }
        }
        #endregion

        public static Credentials SharedCredentials
        {
            // Sets only the product, leaving email and password unset. It is used for calls made
            // before the user has an account or signs in.
            get { return new Credentials { Product = FsProduct.FinanceForAndroid }; }
        }

        #region GetAvailableLicenseTemplates()
        public virtual IList<LicenseTemplateData> GetAvailableLicenseTemplates(FsAccount account, int customerNumber)
        {
            // Returns a read-only copy of the server's templates. Errors from this call are not
            // passed through ConvertException, so raw web or SOAP exceptions reach the caller.
            var templates = Server.GetAvailableLicenseTemplates(account.GetCredentials(), customerNumber, FsProduct.FinanceForAndroid);
            var list = new List<LicenseTemplateData>(templates);
            return list.AsReadOnly();
        }
        #endregion

        #region RequestLicense()

        public virtual LicenseData RequestLicense(CompanyProfile companyProfile, long licenseTemplateId, Address address, PaymentInfo paymentInfo)
        {
            License license;
            // Same as the full overload, but the locally registered License is discarded.
            return RequestLicense(companyProfile, licenseTemplateId, address, paymentInfo, out license);
        }

        public virtual LicenseData RequestLicense(CompanyProfile companyProfile, long licenseTemplateId, Address address, PaymentInfo paymentInfo, out License license)
        {
            if (companyProfile == null)
                throw new ArgumentNullException("companyProfile");

            try
            {
                // The profile's account supplies the credentials. Its number and the template id
                // select what the server issues.
                var licenseData = Server.RequestLicenseEx(companyProfile.FsAccount.GetCredentials(), companyProfile.Number, licenseTemplateId, address, paymentInfo);

                // Linking happens before CompanyProfile is read, so nested references in the
                // result already point to shared instances.
                LinkWrappers(licenseData);

                var companyData = licenseData.CompanyProfile;

                // The key is resolved with the name, postal code and organisation number the
                // server sent back, not with the local profile's values. The out license is null
                // when RegisterLicenseKey rejects the key.
                license = this.RegisterLicenseKey(companyProfile.Country, companyProfile.FsAccount, licenseData.Key, companyData.Name, companyData.PostalCode, companyData.OrganisationNumber);

                return licenseData;
            }
            catch (Exception ex)
            {
                var knownException = ConvertException(ex);
                if (knownException != ex)
                    throw knownException;
                throw;
            }
        }
        #endregion

        #region LinkWrappers()

        /// <summary>
        /// Works in two passes. The first collects every unlinked wrapper reachable from the root
        /// by LinkingId. The second walks the graph and swaps each linked wrapper whose id was
        /// collected for that instance. For example, if an unlinked wrapper with id 5 sits in one
        /// property and a linked wrapper with id 5 in another, the second property ends up pointing
        /// to the first object.
        /// </summary>
        public static void LinkWrappers(object wrapper)
        {
            var wrappers = new Dictionary<int, DataObjectWrapper>();
            GetAllWrappers(wrapper, wrappers);

            var wrapped = new List<object>();
            LinkWrappers(wrapper, wrappers, wrapped);
        }

        /// <summary>
        /// The dictionary also serves as a visited set: a wrapper is expanded only the first time
        /// its LinkingId is seen, which ends cycles. Linked wrappers are neither stored nor
        /// expanded. Values that are neither wrappers nor wrapper arrays are ignored, including the
        /// properties of a root that is not a wrapper.
        /// </summary>
        private static void GetAllWrappers(object wrapper, Dictionary<int, DataObjectWrapper> wrappers)
        {
            if (wrapper is DataObjectWrapper)
            {
                var dowWrapper = (DataObjectWrapper) wrapper;

                // When two unlinked wrappers share a LinkingId, the first one reached is kept and
                // the second is not expanded.
                if (!dowWrapper.IsLinked && !wrappers.ContainsKey(dowWrapper.LinkingId))
                {
                    wrappers.Add(dowWrapper.LinkingId, dowWrapper);

                    foreach (var property in wrapper.GetType().GetProperties())
                        GetAllWrappers(property.GetValue(wrapper, null), wrappers);
                }
            }
            else if (wrapper is Array)
            {
                if (wrapper.GetType().HasElementType)
                {
                    // Arrays are walked only when their element type is DataObjectWrapper or
                    // derives from it; arrays of any other type are skipped whole.
                    if (wrapper.GetType().GetElementType().IsSubclassOf(typeof (DataObjectWrapper)) || wrapper.GetType().GetElementType() == typeof (DataObjectWrapper))
                    {
                        var array = (Array) wrapper;

                        // Null elements enter the recursive call but match neither branch, so they
                        // are ignored.
                        foreach (DataObjectWrapper dow in array)
                            GetAllWrappers(dow, wrappers);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the collecting pass, this walks the properties of any object, wrapper or not. The
        /// wrapped list records visited objects so that cycles end. Its Contains check is a linear
        /// search over everything visited so far.
        /// </summary>
        private static void LinkWrappers(object wrapper, Dictionary<int, DataObjectWrapper> wrappers, List<object> wrapped)
        {
            if (wrapped.Contains(wrapper))
                return;
            wrapped.Add(wrapper);

            foreach (var property in wrapper.GetType().GetProperties())
            {
                var value = property.GetValue(wrapper, null);

                // property is a wrapper
                if (value is DataObjectWrapper)
                {
                    var dow = (DataObjectWrapper) value;

                    // replace it if the wrapper is already in the collection
                    if (dow.IsLinked && wrappers.ContainsKey(dow.LinkingId))
                    {
                        dow = wrappers[dow.LinkingId];
                        property.SetValue(wrapper, dow, null);
                    }

                    // recurse the wrapper
                    if (dow != null)
                        LinkWrappers(dow, wrappers, wrapped);
                }
                else if (value is Array)
                {
                    if (value.GetType().HasElementType)
                    {
                        if (value.GetType().GetElementType().IsSubclassOf(typeof (DataObjectWrapper)) || value.GetType().GetElementType() == typeof (DataObjectWrapper))
                        {
                            var array = (Array) value;

                            for (int i = 0; i < array.Length; i++)
                            {
                                // The array is changed in place, so the swap is visible through
                                // the property that holds it.
                                var dow = (DataObjectWrapper) array.GetValue(i);

                                // replace it if the wrapper is already in the collection
                                if (dow != null && dow.IsLinked && wrappers.ContainsKey(dow.LinkingId))
                                {
                                    dow = wrappers[dow.LinkingId];
                                    array.SetValue(dow, i);
                                }

                                // recurse
                                if (dow != null)
                                    LinkWrappers(dow, wrappers, wrapped);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region ConvertException()
        /// <summary>
        /// Any WebException becomes CantConnectToFsException. For a SoapException, the name of the
        /// first child element in Detail selects the domain exception, and that element's
        /// attributes supply its arguments. Other exception types, an empty Detail or an unlisted
        /// name return the argument itself, which callers detect by reference comparison.
        /// </summary>
        public static Exception ConvertException(Exception ex)
        {
            if (ex is WebException)
            {
                return new CantConnectToFsException(ex);
            }
            else if (ex is SoapException)
            {
                var soapException = (SoapException) ex;

                if (soapException.Detail.FirstChild != null)
                {
                    switch (soapException.Detail.FirstChild.Name)
                    {
                        case "InvalidEmailAddress":
                            return new EmailAddressNotValidException(soapException.Detail.FirstChild.Attributes["Email"].Value);
                        case "InvalidCredentials":
                            return new InvalidCredentialsException();
                        case "OrganisationNumberAlreadyExists":
                            return new OrganisationNumberAlreadyExistsException(soapException.Detail.FirstChild.Attributes["OrganisationNumber"].Value, soapException.Detail.FirstChild.Attributes["Email"].Value, soapException.Detail.FirstChild.Attributes["CompanyName"].Value);
                        case "LicenseIsDenied":
                            // bool.Parse accepts only "True" or "False", ignoring case, so any
                            // other attribute value raises a FormatException here instead.
                            return new LicenseIsDeniedException(bool.Parse(soapException.Detail.FirstChild.Attributes["Trial"].Value), bool.Parse(soapException.Detail.FirstChild.Attributes["AlreadyRequested"].Value));
                        case "EmailIsAlreadyRegistered":
                            return new EmailIsAlreadyRegisteredException(soapException.Detail.FirstChild.Attributes["Email"].Value);
                        case "EmailIsNotRegistered":
                            return new EmailIsNotRegisteredException(soapException.Detail.FirstChild.Attributes["Email"].Value);
                        case "LicenseTemplateNotFound":
                            return new LicenseTemplateNotFoundException();
                        case "FsUserMessage":
                            // For this case the element's inner text becomes the exception
                            // message.
                            return new Alrato.Common.Exceptions.UserMessageException(soapException.Detail.FirstChild.InnerText);
                    }
                }
            }

            return ex;
        }
        #endregion

        #region AreCredentialsValid
        /// <summary>
        /// Determines if there is a user in the Finance System online account with the specified email and password.
        /// </summary>
        public virtual bool AreCredentialsValid(string email, string password)
        {
            // Builds product-specific credentials from the pair and defers to the credentials
            // overload.
            var credentials = new Credentials { Email = email, Password = password, Product = FsProduct.FinanceForAndroid };

            return AreCredentialsValid(credentials);
        }

        /// <summary>
        /// Determines if there is a user in the Finance System online account with the specified email and password.
        /// </summary>
        public virtual bool AreCredentialsValid(Credentials credentials)
        {
            try
            {
                // Returns the server's answer directly; failures are converted as in the other
                // remote calls.
                return Server.AreCredentialsValid(credentials);
            }
            catch (Exception ex)
            {
                var knownException = ConvertException(ex);
                if (knownException != ex)
                    throw knownException;
                throw;
            }
        }
       #endregion

        #region SignIn()

        /// <summary>
        /// Gets the user account and stores it locally for offline use.
        /// </summary>
        public virtual FsAccount SignIn(string email, string password)
        {
            var credentials = new Credentials { Email = email, Password = password, Product = FsProduct.FinanceForAndroid };

            return SignIn(credentials);
        }

        public virtual FsAccount SignIn(Credentials credentials)
        {
            try
            {
                // Checking first turns bad credentials into InvalidCredentialsException before any
                // account data is fetched. ConvertException leaves it unchanged, so it is rethrown
                // as is.
                if (!AreCredentialsValid(credentials))
                    throw new InvalidCredentialsException();

                // The account wrapper graph is linked before its UserAccountID is used for the
                // local lookup.
                var account = Server.GetUserAccountData(credentials);
                LinkWrappers(account);

                var fsAccount = FindFsAccountLocally(account.UserAccountID);
                // An existing local account is refreshed with the server data and the supplied
                // password. Otherwise a new one is created, which stores the password for offline
                // use.
                if (fsAccount != null)
                    fsAccount.Update(account, credentials.Password);
                else
                    fsAccount = FsAccount.Create(Session, account, credentials.Password);

                return fsAccount;
            }
            catch (Exception ex)
            {
                var knownException = ConvertException(ex);
                if (knownException != ex)
                    throw knownException;
                throw;
            }
        }

        #endregion

        #region CreateEmailAccount()
        public virtual FsAccount CreateEmailAccount(string email)
        {
            try
            {
                // A single local match is returned without contacting the server. Zero or several
                // local matches both lead to creating the account remotely.
                var fsAccount = FindFsAccountLocally(email);

                if (fsAccount != null)
                    return fsAccount;

                var account = Server.CreateUserAccount(SharedCredentials, email);
                LinkWrappers(account);

                // The local account stores the password that the server returned with the new
                // account.
                return FsAccount.Create(Session, account, account.Password);
            }
            catch (Exception ex)
            {
                var knownException = ConvertException(ex);
                if (knownException != ex)
                    throw knownException;
                throw;
            }
        }
        #endregion

        #region RegisterCompanyProfile
        public virtual CompanyProfile RegisterCompanyProfile(FsAccount account, Country country, string name, string address1, string address2, string postalCode, string city, string telephone, string email, string organisationNumber)
        {
            try
            {
                // The profile is created remotely under the account's credentials with the country
                // code. The linked result is then handed to CreateCompanyProfileLocally.
                var cp = Server.CreateCompanyProfile(account.GetCredentials(), country.CountryCode, name, address1, address2, postalCode, city, telephone, email, organisationNumber);
                LinkWrappers(cp);

                var companyProfile = this.CreateCompanyProfileLocally(account, cp);

                return companyProfile;
            }
            catch (Exception ex)
            {
                var knownException = ConvertException(ex);
                if (knownException != ex)
                    throw knownException;
                throw;
            }
        }

        [Transactional(TransactionMode.Required)]
        public virtual CompanyProfile CreateCompanyProfileLocally(FsAccount account, CompanyProfileData data)
        {
            // Both arguments are required. A matching profile number means the existing local
            // profile is reused as is, without applying data to it.
            if (account == null)
                throw new ArgumentNullException("account");
            if (data == null)
                throw new ArgumentNullException("data");

            CompanyProfile companyProfile;

            var query = Session.CreateQuery("Select CompanyProfile Where {Number} = @number");
            query.Parameters.Add("@number", data.Number);
            var result = query.Execute();

            if (result.Count == 0)
            {
                // new company profile
                companyProfile = Create.CompanyProfile(data);
                // Only a newly created profile is tied to the given account; an existing one keeps
                // whatever FsAccount it already has.
                companyProfile.FsAccount = account;
            }
            else
            {
                // old company profile
                companyProfile = (CompanyProfile)result[0];
            }

            // license update might fail due to payment failure
            try { UpdateLicenses(companyProfile); }catch{}

            // Any failure from the license refresh is swallowed, so the profile is returned even
            // when its licenses could not be synced.
            return companyProfile;
        }
        #endregion

        #region GetFsAccount()
        public virtual FsAccount GetFsAccount(UserAccountData account)
        {
            if (account == null)
                throw new ArgumentNullException("account");

            // Matches on UserAccountID. Unlike SignIn, an existing account is not updated, and a
            // new one is created from the data alone without a password.
            var fsAccount = FindFsAccountLocally(account.UserAccountID);
            if (fsAccount == null)
                fsAccount = Session.CreateObject<FsAccount>(account);

            return fsAccount;
        }
        #endregion

        #region RequestCompanyAddressChange()
        public virtual void RequestCompanyAddressChange(CompanyProfile companyProfile, string companyName, string address1, string address2, string postalCode, string city, out bool needsVerification)
        {
            // The server returns false when the change was not applied directly, which sets
            // needsVerification to true.
            needsVerification = !Server.ChangeCompanyProfile(companyProfile.FsAccount.GetCredentials(), companyProfile.Number, companyName, address1, address2, postalCode, city);
            // Licenses are refreshed in both cases. Errors from the change request above are not
            // passed through ConvertException, while those from UpdateLicenses are.
            UpdateLicenses(companyProfile);
        }
        #endregion
    }
}
