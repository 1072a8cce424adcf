/*
 * Models a persistent company profile with its identity, address, tax data and the collections the
 * company owns: customers, vouchers, products, licenses, number series, terms, layouts and
 * templates. Instances must be built through one of the OnCreate overloads, because the
 * parameterless one throws. Both overloads end in onCreate_Common, which seeds the default number
 * series, payment terms, price list, layouts, email template, reminder terms, bank account and
 * per-document options, then raises the static Created event. Number can be written only while the
 * object is being created. Later changes to Name or to the contents of Address re-validate every
 * license.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Common.CommonService;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
    public abstract class CompanyProfile : EntityBase, ITypeBasedSecurity
    {
        #region Fields

        /// <summary>
        /// Backing delegate for the Created event. It is static, so handlers added here fire for
        /// every profile created in the process, not for one instance.
        /// </summary>
        private static EventHandler<ObjectCreatedEventArgs<CompanyProfile>> _created;

        #endregion Fields

        #region Properties

        public abstract FsAccount FsAccount { get; set; }

        /// <summary>
        /// There is no setter, so the value is written only through SetProtectedProperty during
        /// creation. OnSetProperty rejects any later write, which keeps this unique index stable.
        /// </summary>
        [Indexed(Unique = true)]
        public abstract int Number { get; }

        [Length(100)]
        public abstract string Name { get; set; }

        [BlockDeletion]
        public abstract Address Address { get; set; }

        [Length(50)]
        public abstract string Owner { get; set; }

        [Length(50)]
        public abstract string Director { get; set; }

        [Length(50)]
        public abstract string CompanyRegisterName { get; set; }

        [Length(25)]
        public abstract string CompanyRegisterId { get; set; }

        [Length(25)]
        public abstract string TaxNumber { get; set; }

        [Length(25)]
        public abstract string VatNumber { get; set; }

        /// <summary>
        /// Country is read-only and is assigned once in onCreate_Common. BaseCurrency below is
        /// copied from that country's DefaultCurrency at the same time.
        /// </summary>
        [Indexed]
        public abstract Country Country { get; }

        [Indexed]
        public abstract Currency BaseCurrency { get; }

        /// <summary>
        /// This series and the three below are assigned in onCreate_Common. Because they are
        /// non-nullable, creation must set all four.
        /// </summary>
        [Nullable(false)]
        [BlockDeletion]
        public abstract NumberSeries CustomerNumberSeries { get; set; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract NumberSeries PaymentNumberSeries { get; set; }

        [BlockDeletion]
        [Nullable(false)]
        public abstract NumberSeries CashDiscountNumberSeries { get; set; }

        [BlockDeletion]
        [Nullable(false)]
        public abstract NumberSeries CorrectionNumberSeries { get; set; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract ReminderTerms DefaultReminderTerms { get; set; }

        /// <summary>
        /// Each options object from here down has no setter. onCreate_Common creates it and stores
        /// it through SetProtectedProperty.
        /// </summary>
        [BlockDeletion]
        [Nullable(false)]
        public abstract DocumentOptions DocumentOptions { get; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract SalesDocumentOptions SalesDocumentOptions { get; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract InvoiceOptions InvoiceOptions { get; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract QuoteOptions QuoteOptions { get; }

        [BlockDeletion]
        [Nullable(false)]
        public abstract SalesOrderOptions SalesOrderOptions { get; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract CreditNoteOptions CreditNoteOptions { get; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract DeliveryNoteOptions DeliveryNoteOptions { get; }

        /// <summary>
        /// Paired with the CompanyProfile reference on Customer, so this collection is the other
        /// side of that reference.
        /// </summary>
        [ContainedAttribute(true)]
        [PairTo(typeof(Customer), "CompanyProfile")]
        public abstract DataObjectCollection<Customer> Customers { get; }

        [PairTo(typeof(Voucher), "CompanyProfile")]
        [ContainedAttribute(true)]
        public abstract DataObjectCollection<Voucher> Vouchers { get; }

        [PairTo(typeof(Product), "CompanyProfile")]
        [ContainedAttribute(true)]
        public abstract DataObjectCollection<Product> Products { get; }

        /// <summary>
        /// These item-typed collections are filled by the Create helpers during creation. For
        /// example, onCreate_Common adds the number series, terms and layouts, and OnCreate(data)
        /// adds the email address and phone number.
        /// </summary>
        [ItemType(typeof(PhoneNumber))]
        public abstract DataObjectCollection<PhoneNumber> PhoneNumbers { get; }

        [ItemType(typeof(Unit))]
        public abstract DataObjectCollection<Unit> Units { get; }

        [PairTo(typeof(License), "CompanyProfile")]
        [ContainedAttribute(true)]
        public abstract DataObjectCollection<License> Licenses { get; }

        [ItemType(typeof(EmailAddress))]
        public abstract DataObjectCollection<EmailAddress> EmailAddresses { get; }

        [ItemType(typeof(NumberSeries))]
        public abstract DataObjectCollection<NumberSeries> NumberSeries { get; }

        [ItemType(typeof(PaymentTerms))]
        public abstract DataObjectCollection<PaymentTerms> PaymentTerms { get; }

        [ItemType(typeof(ReminderTerms))]
        public abstract DataObjectCollection<ReminderTerms> ReminderTerms { get; }

        [ItemType(typeof(DocumentLayout))]
        public abstract DataObjectCollection<DocumentLayout> DocumentLayouts { get; }

        [ItemType(typeof(InvoiceLayout))]
        public abstract DataObjectCollection<InvoiceLayout> InvoiceLayouts { get; }

        [ItemType(typeof(CreditNoteLayout))]
        public abstract DataObjectCollection<CreditNoteLayout> CreditNoteLayouts { get; }

        [ItemType(typeof(QuoteLayout))]
        public abstract DataObjectCollection<QuoteLayout> QuoteLayouts { get; }

        [ItemType(typeof(SalesOrderLayout))]
        public abstract DataObjectCollection<SalesOrderLayout> SalesOrderLayouts { get; }

        [ItemType(typeof(DeliveryNoteLayout))]
        public abstract DataObjectCollection<DeliveryNoteLayout> DeliveryNoteLayouts { get; }

        [ItemType(typeof(ReminderLayout))]
        public abstract DataObjectCollection<ReminderLayout> ReminderLayouts { get; }

        [ItemType(typeof(EmailTemplate))]
        public abstract DataObjectCollection<EmailTemplate> EmailTemplates { get; }

        [ItemType(typeof(BankAccount))]
        public abstract DataObjectCollection<BankAccount> BankAccounts { get; }

        [ItemType(typeof(PriceList))]
        public abstract DataObjectCollection<PriceList> PriceLists { get; }

        /// <summary>
        /// Both accessors are marked Synchronized. On a static event this locks on the type, so
        /// subscribing and unsubscribing from several threads does not lose handlers.
        /// </summary>
        public static event EventHandler<ObjectCreatedEventArgs<CompanyProfile>> Created
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _created += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _created -= value; }
        }

        /// <summary>
        /// Not stored in the database; it is computed on every read from Licenses.
        /// </summary>
        [NotPersistent]
        public virtual License CurrentLicense
        {
            get
            {
                // Stays null when there are no licenses or when none is valid now.
                License ret = null;
                foreach (License current in this.Licenses)
                {
                    if (current != null)
                    {
                        // Keeps the license that ranks highest by CompareTo among those valid at
                        // this moment. For example, with licenses A < B where B has expired, B
                        // fails IsValidNow and A is returned if A is still valid.
                        if ((ret == null || current.CompareTo(ret) > 0) && (current.IsValidNow()))
                        {
                            ret = current;
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Not stored; it is recomputed from Licenses on every read.
        /// </summary>
        [NotPersistent]
        public virtual DateTime LicenseExpires
        {
            get
            {
                // Starts at DateTime.MinValue, so a profile with no licenses reports MinValue.
                DateTime current = DateTime.MinValue;
                foreach (License current2 in this.Licenses)
                {
                    // Takes the latest ValidTo across all licenses, whether or not each one is
                    // valid now.
                    if (current2.ValidTo > current)
                    {
                        current = current2.ValidTo;
                    }
                }
                return current;
            }
        }

        #endregion Properties

        #region Methods

        // Protected methods

        protected override void OnCreate()
        {
            // Blocks the framework's parameterless creation path, so every profile goes through an
            // overload that supplies a country and number.
            throw new Exception("CompanyProfile.OnCreate() - Use overload.");
        }

        /// <summary>
        /// Builds a profile from registration data. It sets the number, the FsAccount found from
        /// the user account, the name and the street address. It then looks up the country by code
        /// for the shared setup and adds contact entries only where they were supplied.
        /// </summary>
        protected virtual void OnCreate(CompanyProfileData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            SetProtectedProperty("Number", data.Number);
            FsAccount = OnlineService.GetFsAccount(data.UserAccount);
            Name = data.Name;
            // Only the lines, city and postal code come from the data. The other address fields
            // are empty and no VAT zone is set.
            Address = Create.Address(this, data.Address1, data.Address2, string.Empty,
                data.City, data.PostalCode, string.Empty, (VatZone)null);
            // Name must already be set at this point, because onCreate_Common copies it into the
            // default layout's LogoText.
            onCreate_Common(Lookup.Country(data.Country.CountryCode));

            // An empty or missing email means no EmailAddresses entry is created. The telephone
            // check below does the same for PhoneNumbers.
            if (!string.IsNullOrEmpty(data.Email))
            {
                Create.EmailAddress(this.EmailAddresses, Properties.Resources.DefaultEmailAddressName, data.Email);
            }

            if (!string.IsNullOrEmpty(data.Telephone))
            {
                Create.PhoneNumber(this.PhoneNumbers, Properties.Resources.DefaultPhoneNumberName, data.Telephone);
            }
        }

        /// <summary>
        /// Builds a profile from a country, number and name alone. The address is blank, and no
        /// FsAccount, email or phone is set.
        /// </summary>
        protected virtual void OnCreate(Country country, int companyProfileNumber, string name)
        {
            if (country == null)
            {
                throw new ArgumentNullException("country");
            }

            SetProtectedProperty("Number", companyProfileNumber);
            Name = name;
            Address = Create.Address(this, string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty, string.Empty, (VatZone)null);

            onCreate_Common(country);
        }

        /// <summary>
        /// Shared creation step run by both overloads. It sets the country and currency, then
        /// creates the defaults in the order needed so that later objects can reference earlier
        /// ones.
        /// </summary>
        private void onCreate_Common(Country country)
        {
            if (country == null)
            {
                throw new ArgumentNullException("country");
            }

            // Country must be stored first, because the sales document options below read
            // Country.DefaultVatZone and Country.DefaultVatGroup.
            SetProtectedProperty("Country", country);
            SetProtectedProperty("BaseCurrency", country.DefaultCurrency);
            // Starting numbers: customers 10001, payments, cash discounts and corrections 1,
            // reminders and invoices 10001, credit notes 20001, quotes 30001, sales orders 40001,
            // delivery notes 50001. Only the first four go into properties. The reminder series
            // lives only in the collection, and the document series are handed to the options
            // objects further down.
            CustomerNumberSeries = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultCustomerNumberSeriesName, NumberSeriesType.Customer, 10001);

            PaymentNumberSeries = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultPaymentNumberSeriesName, NumberSeriesType.Payment, 1);
            CashDiscountNumberSeries = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultCashDiscountNumberSeriesName, NumberSeriesType.CashDiscount, 1);

            CorrectionNumberSeries = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultCorrectionNumberSeries, NumberSeriesType.Correction, 1);

            Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultReminderNumberSeriesName, NumberSeriesType.Reminder, 10001);

            var invoiceNs = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultInvoiceNumberSeriesName, NumberSeriesType.Invoice, 10001);

            var salesOrderNs = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultOrderNumberSeriesName, NumberSeriesType.SalesOrder, 40001);

            var quoteNs = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultQuoteNumberSeriesName, NumberSeriesType.Quote, 30001);

            var deliveryNoteNs = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultDeliveryNoteNumberSeriesName, NumberSeriesType.DeliveryNote, 50001);

            var creditNoteNs = Create.NumberSeries(this.NumberSeries,
                Properties.Resources.DefaultCreditNoteNumberSeriesName, NumberSeriesType.CreditNote, 20001);

            // Three default payment terms are created. The 30-day net terms become the invoice
            // default below.
            var cash30Days =
                Create.PaymentTerms(this.PaymentTerms, Properties.Resources.PaymentTerms30DaysNet);
            cash30Days.DaysCredit = 30;
            cash30Days.Text = Properties.Resources.PaymentTermsDaysNetText;

            var cash14Days =
                Create.PaymentTerms(this.PaymentTerms, Properties.Resources.PaymentTerms14DaysNet);
            cash14Days.DaysCredit = 14;
            cash14Days.Text = Properties.Resources.PaymentTermsDaysNetText;

            var cash10Days2Percent30DaysNet =
                Create.PaymentTerms(this.PaymentTerms, Properties.Resources.PaymentTerms10Days2Percent30DaysNet);
            cash10Days2Percent30DaysNet.DaysCredit = 30;
            // 0.02m means 2 percent cash discount if paid within CashDiscountDays, here 10, with
            // the full amount due after 30 days.
            cash10Days2Percent30DaysNet.CashDiscount = 0.02m;
            cash10Days2Percent30DaysNet.CashDiscountDays = 10;
            cash10Days2Percent30DaysNet.Text = Properties.Resources.PaymentTermsCashDiscountAndNetText;

            var defaultPriceList = Create.PriceList(this.PriceLists, Properties.Resources.DefaultPriceListName);

            // One base layout is shared by every document-specific layout created after it.
            var layout = Create.SalesDocumentLayout(this.DocumentLayouts,
                Properties.Resources.DefaultLayoutSettingsName);
            // The logo is capped at 2 by 8, with Name as its text and right alignment.
            layout.MaxLogoHeight = 2f;
            layout.MaxLogoWidth = 8f;
            layout.LogoText = this.Name;
            layout.LogoAlignment = LogoAlignment.Right;
            // Footers hold bracketed resource placeholders, joined with <br /> where one footer
            // holds two lines. The fourth footer is left empty.
            layout.Footer1 = String.Format("[{0}]<br />[{1}]",
                Properties.Resources.LayoutFunctionCompanyName,
                Properties.Resources.LayoutFunctionCompanyAddress);
            layout.Footer2 = String.Format("[{0}]<br />[{1}]",
                Properties.Resources.LayoutFunctionPhoneNumbers,
                Properties.Resources.LayoutFunctionEmailAddresses);
            layout.Footer3 = string.Format("[{0}]", Properties.Resources.LayoutFunctionBankAccounts);
            layout.Footer4 = String.Empty;

            var invoiceLayout = Create.InvoiceLayout(this.InvoiceLayouts,
                layout,
                Properties.Resources.DefaultInvoiceLayoutSettingsName);

            var deliveryNoteLayout = Create.DeliveryNoteLayout(this.DeliveryNoteLayouts,
                layout,
                Properties.Resources.DefaultDeliveryNoteLayoutSettingsName);

            var quoteLayout = Create.QuoteLayout(this.QuoteLayouts,
                layout,
                Properties.Resources.DefaultQuoteLayoutSettingsName);

            var salesOrderLayout = Create.SalesOrderLayout(this.SalesOrderLayouts,
                layout,
                Properties.Resources.DefaultSalesOrderLayoutSettingsName);

            var creditNoteLayout = Create.CreditNoteLayout(this.CreditNoteLayouts,
                layout,
                Properties.Resources.DefaultCreditNoteLayoutSettingsName);

            Create.ReminderLayout(this.ReminderLayouts,
                layout,
                Properties.Resources.DefaultReminderLayoutName);
            // Persists the profile and everything created so far before the email template,
            // reminder terms, bank account and options are added.
            Persist();

            var emailTemplate = Create.EmailTemplate(this.EmailTemplates,
                Localization.Strings.DefaultEmailTemplateName,
                Localization.Strings.DefaultEmailTemplateSubject,
                Localization.Strings.DefaultEmailTemplateBody);

            // The first reminder terms become the default. The second reminder and the collection
            // notice exist only in the ReminderTerms collection.
            DefaultReminderTerms = Create.ReminderTerms(this.ReminderTerms,
                Properties.Resources.FirstReminderName);
            Create.ReminderTerms(this.ReminderTerms, Properties.Resources.SecondReminderName);
            Create.ReminderTerms(this.ReminderTerms, Properties.Resources.CollectionNoticeName);

            Create.BankAccount(this.BankAccounts);

            SetProtectedProperty("DocumentOptions",
                Create.DocumentOptions(this));
            // The document language is taken from the culture name of the current session.
            DocumentOptions.Language = Lookup.Language(Session.Culture.Name);

            // Sales document defaults: base currency, zero discount, net VAT, the country's
            // default VAT zone and group, the default price list and no rounding.
            SalesDocumentOptions options = Create.SalesDocumentOptions(this);
            options.Currency = BaseCurrency;
            options.Discount = 0;
            options.VatMode = VatMode.Net;
            options.VatZone = Country.DefaultVatZone;
            options.VatGroup = Country.DefaultVatGroup;
            options.PriceList = defaultPriceList;
            options.RoundingMode = RoundingMode.None;
            SetProtectedProperty("SalesDocumentOptions", options);

            // Each per-document options object gets its own number series and layout, the single
            // shared email template and empty messages. Only invoices also get payment terms.
            var invoice = Create.InvoiceOptions(this);
            invoice.NumberSeries = invoiceNs;
            invoice.PaymentTerms = cash30Days;
            invoice.Layout = invoiceLayout;
            invoice.EmailTemplate = emailTemplate;
            invoice.Message1 = string.Empty;
            invoice.Message2 = string.Empty;
            SetProtectedProperty(
                "InvoiceOptions",
                invoice);

            var creditNote = Create.CreditNoteOptions(this);
            creditNote.NumberSeries = creditNoteNs;
            creditNote.Layout = creditNoteLayout;
            creditNote.EmailTemplate = emailTemplate;
            creditNote.Message1 = string.Empty;
            creditNote.Message2 = string.Empty;
            SetProtectedProperty(
                "CreditNoteOptions",
                creditNote);

            var salesOrder = Create.SalesOrderOptions(this);
            salesOrder.NumberSeries = salesOrderNs;
            salesOrder.Layout = salesOrderLayout;
            salesOrder.EmailTemplate = emailTemplate;
            salesOrder.Message1 = string.Empty;
            salesOrder.Message2 = string.Empty;
            SetProtectedProperty(
                "SalesOrderOptions",
                salesOrder);

            var quote = Create.QuoteOptions(this);
            quote.NumberSeries = quoteNs;
            quote.Layout = quoteLayout;
            quote.EmailTemplate = emailTemplate;
            quote.Message1 = string.Empty;
            quote.Message2 = string.Empty;
            SetProtectedProperty(
                "QuoteOptions",
                quote);

            var deliveryNote = Create.DeliveryNoteOptions(this);
            deliveryNote.NumberSeries = deliveryNoteNs;
            deliveryNote.Layout = deliveryNoteLayout;
            deliveryNote.EmailTemplate = emailTemplate;
            deliveryNote.Message1 = string.Empty;
            deliveryNote.Message2 = string.Empty;
            SetProtectedProperty(
                "DeliveryNoteOptions", deliveryNote);

            // Raised last, so handlers see a fully configured profile. The sender is null because
            // the event is static.
            if (_created != null)
            {
                _created(null, new ObjectCreatedEventArgs<CompanyProfile>(this));
            }
        }

        protected override void OnSetProperty(string name, Culture culture, object value)
        {
            // Any write to Number is rejected unless the object is being created or removed. A
            // SetProtectedProperty call from OnCreate passes, while the same call on a loaded
            // profile throws.
            if (!IsRemoving && name == "Number" && !IsCreating)
            {
                throw new InvalidOperationException("Number cannot be changed after creation.");
            }
            base.OnSetProperty(name, culture, value);
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion Methods

        #region ITypeBasedSecurity Members

        /// <summary>
        /// Places every profile under the container provided by SecurityService.
        /// </summary>
        public override DataObject SecurityParent
        {
            get
            {
                // Security checks are disabled only while the container is fetched, so the lookup
                // does not depend on the caller's rights.
                using (CreateSecurityDisabler())
                {
                    return Session.GetService<SecurityService>().CompanyProfileContainer;
                }
            }
        }

        #endregion

        // Public methods

        public virtual void UseLicenseDependentData(CompanyProfileData companyProfileData)
        {
            // Copies the name and four address fields from the data. These are the values a
            // license identifier is derived from. Setting Name triggers license re-validation
            // through OnPropertyChanged.
            Name = companyProfileData.Name;
            Address.PostalCode = companyProfileData.PostalCode;
            Address.Address1 = companyProfileData.Address1;
            Address.Address2 = companyProfileData.Address2;
            Address.City = companyProfileData.City;
        }

        public virtual string GetLicenseIdentifier()
        {
            // The identifier depends only on Name and the address postal code, so changing either
            // one changes it.
            return OnlineService.GetUniqueIdentifier(Name, Address.PostalCode);
        }

        protected override void OnPropertyChanged(string name, Culture culture, object value)
        {
            // A rename re-validates every license. Security is disabled so the check runs whatever
            // rights the current user has. The check is skipped while the profile is being
            // removed.
            if (!IsRemoving && name == "Name")
            {
                using (CreateSecurityDisabler())
                {
                    foreach (License current in Licenses)
                    {
                        current.Validate();
                    }
                }
            }
            base.OnPropertyChanged(name, culture, value);
        }

        protected override void OnPropertyContentChanged(string name, Culture culture, object value)
        {
            // Edits inside the Address object are reported here rather than in OnPropertyChanged.
            // Licenses are re-validated the same way as for a rename.
            if (!IsRemoving && name == "Address")
            {
                using (CreateSecurityDisabler())
                {
                    foreach (License current in Licenses)
                    {
                        current.Validate();
                    }
                }
            }
            base.OnPropertyContentChanged(name, culture, value);
        }
    }
}
