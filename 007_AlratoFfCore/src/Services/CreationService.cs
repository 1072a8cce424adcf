using System;
using System.Collections.Generic;
using DataObjects.NET;
using Alrato.Common.CommonService;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;
using Address = Alrato.Ff.Core.Entities.Address;

namespace Alrato.Ff.Core.Services
{
	/// <summary>
	/// This class contains methods that involve creation of objects. Only relevant overloads are provided (creation syntax have be kept as short as possible).
	/// E.g. we are not providing an overload for creating persistent <see cref="Address" />, because there is already an overload for creation of transient <see cref="Address" />, thus
	/// callers will need to explicitly persist their transient <see cref="Address" />s.
	/// </summary>
	public abstract class CreationService : DataService
	{
		/// <summary>
		/// Creates a transient <see cref="Address" /> which can later be persisted by passing it to <see cref="IDataService.CreateObject{TObject}(System.Type)" />.
		/// If an owner is provided, the created <see cref="Address" /> will reside within the same transaction as the owner (if any).
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="address1"></param>
		/// <param name="address2"></param>
		/// <param name="address3"></param>
		/// <param name="city"></param>
		/// <param name="postalCode"></param>
		/// <param name="country"></param>
		/// <param name="vatZone">Must reside within the owner's transaction (if any).</param>
		/// <returns></returns>
		/// <remarks>
		/// This overload is used to simplify cascaded persist operations.
		/// </remarks>
		public virtual Address Address(DataObjectCollection<Address> collection, string address1, string address2, string address3, string city, string postalCode, string country, VatZone vatZone)
		{
			// The collection, not an owner object, decides where the address belongs. The
			// arguments are forwarded in the order given, and vatZone is not checked against the
			// collection's transaction here.
			return Session.CreateObject<Address>(collection, address1, address2, address3, city, postalCode, country, vatZone);
		}

		/// <summary>
		/// Creates a transient <see cref="Address" /> which can later be persisted by passing it to <see cref="IDataService.CreateObject{TObject}(System.Type)" />.
		/// If an owner is provided, the created <see cref="Address" /> will reside within the same transaction as the owner (if any).
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="address1"></param>
		/// <param name="address2"></param>
		/// <param name="address3"></param>
		/// <param name="city"></param>
		/// <param name="postalCode"></param>
		/// <param name="country"></param>
		/// <param name="vatZone"></param>
		/// <returns></returns>
		/// <remarks>
		/// This overload is used to simplify cascaded persist operations.
		/// </remarks>
		public virtual Address Address(IDataObject owner, string address1, string address2, string address3, string city, string postalCode, string country, VatZone vatZone)
		{
			// Apart from the first argument this is the same forwarding as the collection
			// overload. Both must keep the same argument order.
			return Session.CreateObject<Address>(owner, address1, address2, address3, city, postalCode, country, vatZone);
		}

		/// <summary>
		/// Creates a transient <see cref="PhoneNumber" /> which can later be persisted by passing it to <see cref="CreationService.CreateObject" />.
		/// If an owner is provided, the created <see cref="PhoneNumber" /> will reside within the same transaction as the owner (if any).
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <param name="number"></param>
		/// <returns></returns>
		/// <remarks>
		/// This overload is used to simplify cascaded persist operations.
		/// </remarks>
		public virtual PhoneNumber PhoneNumber(DataObjectCollection<PhoneNumber> collection, string name, string number)
		{
			// Nothing is saved here. The object stays transient until the caller persists it.
			return Session.CreateObject<PhoneNumber>(collection, name, number);
		}

		/// <summary>
		/// Creates a transient <see cref="EmailAddress" /> which can later be persisted by passing it to <see cref="CreationService.CreateObject" />.
		/// If an owner is provided, the created <see cref="EmailAddress" /> will reside within the same transaction as the owner (if any).
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <param name="address"></param>
		/// <returns></returns>
		/// <remarks>
		/// This overload is used to simplify cascaded persist operations.
		/// </remarks>
		public virtual EmailAddress EmailAddress(DataObjectCollection<EmailAddress> collection, string name, string address)
		{
			// Name and address are forwarded unvalidated. An empty or malformed address is not
			// rejected here.
			return Session.CreateObject<EmailAddress>(collection, name, address);
		}

		/// <summary>
		/// Creates a transient <see cref="Reminder" /> which can later be persisted by passing it to <see cref="CreationService.CreateObject" />.
		/// If an owner is provided, the created <see cref="Reminder" /> will reside within the same transaction as the owner (if any).
		/// </summary>
		/// <param name="customer">Must reside within the owner's transaction (if any).</param>
		/// <param name="terms">Must reside within the owner's transaction (if any).</param>
		/// <param name="journalEntries">Must reside within the owner's transaction (if any).</param>
		/// <returns></returns>
		public virtual Reminder Reminder(Customer customer, ReminderTerms terms, IEnumerable<IAccountEntry> journalEntries)
		{
			// journalEntries is forwarded as the enumerable itself. It is not enumerated or copied
			// here, so a lazy sequence is evaluated wherever Reminder consumes it.
			return Session.CreateObject<Reminder>(customer, terms, journalEntries);
		}

		/// <summary>
		/// Creates a transient <see cref="Reminder" /> which can later be persisted by passing it to <see cref="CreationService.CreateObject" />.
		/// Works like <see cref="Reminder(Alrato.Ff.Core.Entities.Customer,Alrato.Ff.Core.Entities.ReminderTerms,System.Collections.Generic.IEnumerable{Alrato.Ff.Core.Entities.IAccountEntry})" /> but takes
		/// <see cref="CompanyProfile" /> and resolves customer and terms (default <see cref="ReminderTerms" /> within the <see cref="CompanyProfile" />).
		/// </summary>
		/// <param name="companyProfile"></param>
		/// <returns></returns>
		public virtual Reminder Reminder(CompanyProfile companyProfile)
		{
			// Customer and terms are not resolved in this method. Only the company profile is
			// forwarded.
			return Session.CreateObject<Reminder>(companyProfile);
		}

		/// <summary>
		/// Creates a transient <see cref="Customer" /> which can later be persisted by passing it to <see cref="CreationService.CreateObject" />.
		/// </summary>
		/// <param name="companyProfile"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>
		/// This overload is used to simplify cascaded persist operations.
		/// </remarks>
		public virtual Customer Customer(CompanyProfile companyProfile, string name)
		{
			// No customer number is passed, unlike the three-argument overload.
			return Session.CreateObject<Customer>(companyProfile, name);
		}

		/// <summary>
		/// Creates a transient <see cref="Customer" /> which can later be persisted by passing it to <see cref="CreationService.CreateObject" />.
		/// </summary>
		/// <param name="companyProfile"></param>
		/// <param name="name"></param>
		/// <param name="customerNumber"></param>
		/// <returns></returns>
		/// <remarks>
		/// This overload is used to simplify cascaded persist operations.
		/// </remarks>
		public virtual Customer Customer(CompanyProfile companyProfile, string name, int customerNumber)
		{
			// customerNumber is forwarded as given. Uniqueness is not checked here.
			return Session.CreateObject<Customer>(companyProfile, name, customerNumber);
		}

		/// <summary>
		/// Creates a transient <see cref="NumberSeries" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <param name="usage"></param>
		/// <returns></returns>
		public virtual NumberSeries NumberSeries(DataObjectCollection<NumberSeries> collection, string name, NumberSeriesType usage)
		{
			// A series created without an explicit start begins at 1. Going through the
			// four-argument overload keeps a single creation path for overrides.
			return NumberSeries(collection, name, usage, 1);
		}

		/// <summary>
		/// Creates a transient <see cref="NumberSeries" />.
		/// </summary>
		/// <param name="collection">The collection to add the new <see cref="NumberSeries" /> to.</param>
		/// <param name="name">A human readable name for the <see cref="NumberSeries" />.</param>
		/// <param name="usage">The <see cref="NumberSeriesType">document type</see> that the <see cref="NumberSeries" /> can be used for.</param>
		/// <param name="nextNumber">The next number in the <see cref="NumberSeries" />.</param>
		/// <returns></returns>
		public virtual NumberSeries NumberSeries(DataObjectCollection<NumberSeries> collection, string name, NumberSeriesType usage, int nextNumber)
		{
			// nextNumber is forwarded as given. Zero, negative or duplicate values are not checked
			// here.
			return Session.CreateObject<NumberSeries>(collection, name, usage, nextNumber);
		}

		/// <summary>
		/// Creates a transient <see cref="PaymentTerms" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual PaymentTerms PaymentTerms(DataObjectCollection<PaymentTerms> collection, string name)
		{
			// Creating the terms does not attach a cash discount rate. The CashDiscount(Invoice)
			// overload reads that rate from the invoice's PaymentTerms.
			return Session.CreateObject<PaymentTerms>(collection, name);
		}

		/// <summary>
		/// Creates a transient <see cref="Unit" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="code"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual Unit Unit(DataObjectCollection<Unit> collection, string code, string name)
		{
			return Session.CreateObject<Unit>(collection, code, name);
		}

		/// <summary>
		/// Creates a transient <see cref="Unit" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="code"></param>
		/// <returns></returns>
		public virtual Unit Unit(DataObjectCollection<Unit> collection, string code)
		{
			// The name is passed as an explicit null, so a Unit created this way carries only its
			// code.
			return Session.CreateObject<Unit>(collection, code, null);
		}

		/// <summary>
		/// Creates a transient <see cref="Product" />.
		/// </summary>
		/// <param name="companyProfile"></param>
		/// <returns></returns>
		public virtual Product Product(CompanyProfile companyProfile)
		{
			// No product code is passed, unlike the overload below.
			return Session.CreateObject<Product>(companyProfile);
		}

		/// <summary>
		/// Creates a transient <see cref="Product" />.
		/// </summary>
		/// <param name="companyProfile"></param>
		/// <param name="productCode"></param>
		/// <returns></returns>
		public virtual Product Product(CompanyProfile companyProfile, string productCode)
		{
			// productCode is forwarded unchecked. Null or empty codes reach CreateObject
			// unchanged.
			return Session.CreateObject<Product>(companyProfile, productCode);
		}

		/// <summary>
		/// Creates a transient <see cref="Correction" />.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="amount"></param>
		/// <returns></returns>
		public virtual Correction Correction(Customer customer, decimal amount)
		{
			// amount can be any decimal, including zero or negative values, because no range check
			// is made here.
			return Session.CreateObject<Correction>(customer, amount);
		}

		/// <summary>
		/// Creates a transient <see cref="CashDiscount" />.
		/// </summary>
		/// <param name="invoice"></param>
		/// <returns></returns>
		public virtual CashDiscount CashDiscount(Invoice invoice)
		{
			// The default discount is the payment terms' cash discount rate multiplied by the
			// invoice gross total: with a rate of 0.02 and a gross total of 1000 it is 20. A null
			// invoice or null PaymentTerms throws NullReferenceException here, before anything is
			// created. The amount is not rounded in this method. Callers that need a different
			// amount should use the overload that takes grossDiscount directly.
			return CashDiscount(invoice, invoice.PaymentTerms.CashDiscount * invoice.GrossTotal);
		}

		/// <summary>
		/// Creates a transient <see cref="CashDiscount" />.
		/// </summary>
		/// <param name="invoice"></param>
		/// <param name="grossDiscount"></param>
		/// <returns></returns>
		public virtual CashDiscount CashDiscount(Invoice invoice, decimal grossDiscount)
		{
			// grossDiscount is forwarded exactly as computed or supplied, without rounding or
			// range checks.
			return Session.CreateObject<CashDiscount>(invoice, grossDiscount);
		}

		/// <summary>
		/// Creates a transient <see cref="CashDiscountItem" />
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="vatCode"></param>
		/// <param name="net"></param>
		/// <param name="vat"></param>
		/// <returns></returns>
		public virtual CashDiscountItem CashDiscountItem(CashDiscount parent, VatCode vatCode, decimal net, decimal vat)
		{
			// net and vat are passed separately and are not recalculated from vatCode's rate here.
			return Session.CreateObject<CashDiscountItem>(parent, vatCode, net, vat);
		}

		/// <summary>
		/// Creates a transient <see cref="Payment" />.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="date"></param>
		/// <param name="amount"></param>
		/// <returns></returns>
		public virtual Payment Payment(Customer customer, DateTime date, decimal amount)
		{
			// date and amount are forwarded without checks, so future dates and non-positive
			// amounts are accepted at this level.
			return Session.CreateObject<Payment>(customer, date, amount);
		}

		/// <summary>
		/// Creates a transient <see cref="Country" />.
		/// </summary>
		/// <param name="countryCode"></param>
		/// <param name="defaultLanguage"></param>
		/// <param name="defaultCurrency"></param>
		/// <param name="namesPrCulture"></param>
		/// <returns></returns>
		public virtual Country Country(string countryCode, Language defaultLanguage, Currency defaultCurrency, params object[] namesPrCulture)
		{
			// namesPrCulture is forwarded as one argument after the currency. Its length and
			// contents are not checked here.
			return Session.CreateObject<Country>(countryCode, defaultLanguage, defaultCurrency, namesPrCulture);
		}

		/// <summary>
		/// Creates a transient <see cref="Currency" />.
		/// </summary>
		/// <param name="isoCode"></param>
		/// <param name="name"></param>
		/// <param name="sign"></param>
		/// <param name="beforeNumber"></param>
		/// <returns></returns>
		public virtual Currency Currency(string isoCode, string name, string sign, bool beforeNumber)
		{
			// beforeNumber is forwarded unchanged. This method does no formatting with sign.
			return Session.CreateObject<Currency>(isoCode, name, sign, beforeNumber);
		}

		/// <summary>
		/// Creates a transient <see cref="CompanyProfile" />.
		/// </summary>
		/// <param name="country"></param>
		/// <param name="customerNumber"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual CompanyProfile CompanyProfile(Country country, int customerNumber, string name)
		{
			// customerNumber is forwarded unchecked. Duplicates are not detected here.
			return Session.CreateObject<CompanyProfile>(country, customerNumber, name);
		}

        /// <summary>
		/// Creates a transient <see cref="CompanyProfile" />.
		/// </summary>
		/// <param name="data">A <see cref="CompanyProfileData"/> object.</param>
		/// <returns></returns>
		public virtual CompanyProfile CompanyProfile(CompanyProfileData data)
		{
			// The null check runs before the session is used, so a missing data object fails with
			// ArgumentNullException naming "data" instead of failing inside object creation.
			if (data == null)
				throw new ArgumentNullException("data");

			// This is the only method here that validates its argument. All other overloads
			// forward nulls unchanged to Session.CreateObject.
			return Session.CreateObject<CompanyProfile>(data);
		}

		/// <summary>
		/// Creates a transient <see cref="License" />.
		/// </summary>
		/// <param name="companyProfile"></param>
		/// <param name="validFrom"></param>
		/// <param name="validTo"></param>
		/// <param name="trial"></param>
		/// <param name="requesting"></param>
		/// <param name="uniqueIdentifier"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public virtual License License(CompanyProfile companyProfile, DateTime validFrom, DateTime validTo, bool trial, bool requesting, string uniqueIdentifier, string key)
		{
			// validFrom and validTo are not compared here, so a range with validTo before
			// validFrom is accepted.
			return Session.CreateObject<License>(companyProfile, validFrom, validTo, trial, requesting, uniqueIdentifier, key);
		}

		/// <summary>
		/// Creates a transient <see cref="VatCode" />.
		/// </summary>
		/// <param name="country"></param>
		/// <param name="name"></param>
		/// <param name="rate"></param>
		/// <returns></returns>
		public virtual VatCode VatCode(Country country, string name, decimal rate)
		{
			// The flag is true only when this method generates the Guid itself. A freshly
			// generated Guid differs on every call, so two VatCodes created this way never share
			// one.
			return Session.CreateObject<VatCode>(country, name, Guid.NewGuid(), rate, true);
		}

		/// <summary>
		/// Creates a transient <see cref="VatCode" />.
		/// </summary>
		/// <param name="country"></param>
		/// <param name="name"></param>
		/// <param name="guid"></param>
		/// <param name="rate"></param>
		/// <returns></returns>
		public virtual VatCode VatCode(Country country, string name, Guid guid, decimal rate)
		{
			// A caller-supplied Guid is passed with the flag set to false, which separates it from
			// the overload that generates the Guid. Passing the same Guid twice is not checked
			// here.
			return Session.CreateObject<VatCode>(country, name, guid, rate, false);
		}

		/// <summary>
		/// Creates a transient <see cref="VatZone" />.
		/// </summary>
		/// <param name="country"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual VatZone VatZone(Country country, string name)
		{
			// As with VatCode, true marks a Guid generated here and new on every call. The
			// overload that takes a Guid passes false.
			return Session.CreateObject<VatZone>(country, name, Guid.NewGuid(), true);
		}

		/// <summary>
		/// Creates a transient <see cref="VatZone" />.
		/// </summary>
		/// <param name="country"></param>
		/// <param name="name"></param>
		/// <param name="guid"></param>
		/// <returns></returns>
		public virtual VatZone VatZone(Country country, string name, Guid guid)
		{
			// A caller-supplied Guid always goes with false. Keep this pairing if either overload
			// changes, or zones created from known Guids will look like generated ones.
			return Session.CreateObject<VatZone>(country, name, guid, false);
		}

		/// <summary>
		/// Creates a transient <see cref="VatGroup" />.
		/// </summary>
		/// <param name="country"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual VatGroup VatGroup(Country country, string name)
		{
			// The Guid is generated here, so the flag is true. Each call yields a group with a
			// distinct Guid.
			return Session.CreateObject<VatGroup>(country, name, Guid.NewGuid(), true);
		}

		/// <summary>
		/// Creates a transient <see cref="VatGroup" />.
		/// </summary>
		/// <param name="country"></param>
		/// <param name="name"></param>
		/// <param name="guid"></param>
		/// <returns></returns>
		public virtual VatGroup VatGroup(Country country, string name, Guid guid)
		{
			// A caller-supplied Guid goes with false, mirroring the VatCode and VatZone overloads.
			return Session.CreateObject<VatGroup>(country, name, guid, false);
		}

		/// <summary>
		/// Creates a transient <see cref="VatCodeReference" />.
		/// </summary>
		/// <param name="zone"></param>
		/// <param name="group"></param>
		/// <param name="code"></param>
		/// <param name="isCustom"></param>
		/// <returns></returns>
		public virtual VatCodeReference VatCodeReference(VatZone zone, VatGroup group, VatCode code, bool isCustom)
		{
			// This overload passes no activity dates. It forwards four arguments, while the dated
			// overload forwards six.
			return Session.CreateObject<VatCodeReference>(zone, group, code, isCustom);
		}

		/// <summary>
		/// Creates a transient <see cref="VatCodeReference" />.
		/// </summary>
		/// <param name="zone"></param>
		/// <param name="group"></param>
		/// <param name="code"></param>
		/// <param name="activeFrom"></param>
		/// <param name="activeUntil"></param>
		/// <param name="isCustom"></param>
		/// <returns></returns>
		public virtual VatCodeReference VatCodeReference(VatZone zone, VatGroup group, VatCode code, DateTime? activeFrom, DateTime? activeUntil, bool isCustom)
		{
			// Both dates are nullable and forwarded as given. Their order is not checked here.
			return Session.CreateObject<VatCodeReference>(zone, group, code, activeFrom, activeUntil, isCustom);
		}

		/// <summary>
		/// Creates a transient <see cref="ReminderItem" />.
		/// </summary>
		/// <param name="reminder"></param>
		/// <param name="accountEntry"></param>
		/// <returns></returns>
		public virtual ReminderItem ReminderItem(Reminder reminder, IAccountEntry accountEntry)
		{
			// accountEntry is forwarded unchanged. Adding the same entry twice is not prevented
			// here.
			return Session.CreateObject<ReminderItem>(reminder, accountEntry);
		}

		/// <summary>
		/// Creates a transient <see cref="BankAccount" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <returns></returns>
		public virtual BankAccount BankAccount(DataObjectCollection<BankAccount> collection)
		{
			// Only the collection is supplied. Every other bank account value is left to the
			// entity.
			return Session.CreateObject<BankAccount>(collection);
		}

		/// <summary>
		/// Creates a transient <see cref="SalesDocumentLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual SalesDocumentLayout SalesDocumentLayout(DataObjectCollection collection, string name)
		{
			// A null basedOn means the layout is built from no existing layout. Every layout type
			// routes through its three-argument overload, so overriding only that overload covers
			// both entry points.
			return SalesDocumentLayout(collection, null, name);
		}

		/// <summary>
		/// Creates a transient <see cref="SalesDocumentLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="basedOn">The layout to base the new layout on.</param>
		/// <param name="name">The name of the new layout.</param>
		/// <returns></returns>
		public virtual SalesDocumentLayout SalesDocumentLayout(DataObjectCollection collection, DocumentLayout basedOn, string name)
		{
			// basedOn is typed as the base DocumentLayout, so a layout of another document type is
			// accepted here.
			return Session.CreateObject<SalesDocumentLayout>(collection, basedOn, name);
		}

		/// <summary>
		/// Creates a transient <see cref="InvoiceLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual InvoiceLayout InvoiceLayout(DataObjectCollection collection, string name)
		{
			// A null basedOn is passed so that only the three-argument overload creates the
			// object.
			return InvoiceLayout(collection, null, name);
		}

		/// <summary>
		/// Creates a transient <see cref="InvoiceLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="basedOn"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>Inherited properties that are not shared are copied.</remarks>
		public virtual InvoiceLayout InvoiceLayout(DataObjectCollection collection, DocumentLayout basedOn, string name)
		{
			// basedOn may be any DocumentLayout subtype or null.
			return Session.CreateObject<InvoiceLayout>(collection, basedOn, name);
		}

		/// <summary>
		/// Creates a transient <see cref="DeliveryNoteLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual DeliveryNoteLayout DeliveryNoteLayout(DataObjectCollection collection, string name)
		{
			// A null basedOn funnels creation through the three-argument overload.
			return DeliveryNoteLayout(collection, null, name);
		}

		/// <summary>
		/// Creates a transient <see cref="DeliveryNoteLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="basedOn"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>Inherited properties that are not shared are copied.</remarks>
		public virtual DeliveryNoteLayout DeliveryNoteLayout(DataObjectCollection collection, DocumentLayout basedOn, string name)
		{
			// basedOn is forwarded unchanged. A null value is passed through by the name-only
			// overload.
			return Session.CreateObject<DeliveryNoteLayout>(collection, basedOn, name);
		}

		/// <summary>
		/// Creates a transient <see cref="QuoteLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual QuoteLayout QuoteLayout(DataObjectCollection collection, string name)
		{
			// A null basedOn funnels creation through the three-argument overload.
			return QuoteLayout(collection, null, name);
		}

		/// <summary>
		/// Creates a transient <see cref="QuoteLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="basedOn"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>Inherited properties that are not shared are copied.</remarks>
		public virtual QuoteLayout QuoteLayout(DataObjectCollection collection, DocumentLayout basedOn, string name)
		{
			// basedOn may be null or any DocumentLayout.
			return Session.CreateObject<QuoteLayout>(collection, basedOn, name);
		}

		/// <summary>
		/// Creates a transietn <see cref="SalesOrderLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual SalesOrderLayout SalesOrderLayout(DataObjectCollection collection, string name)
		{
			// A null basedOn funnels creation through the three-argument overload.
			return SalesOrderLayout(collection, null, name);
		}

		/// <summary>
		/// Creates a transient <see cref="SalesOrderLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="basedOn"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>Inherited properties that are not shared are copied.</remarks>
		public virtual SalesOrderLayout SalesOrderLayout(DataObjectCollection collection, DocumentLayout basedOn, string name)
		{
			// basedOn may be null or any DocumentLayout.
			return Session.CreateObject<SalesOrderLayout>(collection, basedOn, name);
		}

		/// <summary>
		/// Creates a transient <see cref="CreditNoteLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual CreditNoteLayout CreditNoteLayout(DataObjectCollection collection, string name)
		{
			// A null basedOn funnels creation through the three-argument overload.
			return CreditNoteLayout(collection, null, name);
		}

		/// <summary>
		/// Creates a transient <see cref="CreditNoteLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="basedOn"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>Inherited properties that are not shared are copied.</remarks>
		public virtual CreditNoteLayout CreditNoteLayout(DataObjectCollection collection, DocumentLayout basedOn, string name)
		{
			// basedOn may be null or any DocumentLayout.
			return Session.CreateObject<CreditNoteLayout>(collection, basedOn, name);
		}

		/// <summary>
		/// Creates a transient <see cref="ReminderLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual ReminderLayout ReminderLayout(DataObjectCollection collection, string name)
		{
			// A null basedOn funnels creation through the three-argument overload.
			return ReminderLayout(collection, null, name);
		}

		/// <summary>
		/// Creates a transient <see cref="ReminderLayout" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="basedOn"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>Inherited properties that are not shared are copied.</remarks>
		public virtual ReminderLayout ReminderLayout(DataObjectCollection collection, DocumentLayout basedOn, string name)
		{
			// basedOn may be null or any DocumentLayout.
			return Session.CreateObject<ReminderLayout>(collection, basedOn, name);
		}

		/// <summary>
		/// Creates a transient <see cref="PriceList" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual PriceList PriceList(DataObjectCollection<PriceList> collection, string name)
		{
			// name is forwarded unchecked. Duplicate names within the collection are not detected
			// here.
			return Session.CreateObject<PriceList>(collection, name);
		}

		/// <summary>
		/// Creates a transient <see cref="DocumentOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns></returns>
		public virtual DocumentOptions DocumentOptions(DataObject owner)
		{
			// A null basedOn funnels creation through the two-argument overload, which is the one
			// to override.
			return DocumentOptions(owner, null);
		}

		/// <summary>
		/// Creates a transient <see cref="DocumentOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="basedOn"></param>
		/// <returns></returns>
		public virtual DocumentOptions DocumentOptions(DataObject owner, DocumentOptions basedOn)
		{
			// Unlike the layout overloads, basedOn here must be the same options type.
			return Session.CreateObject<DocumentOptions>(owner, basedOn);
		}

		/// <summary>
		/// Creates a transient <see cref="SalesDocumentOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns></returns>
		public virtual SalesDocumentOptions SalesDocumentOptions(DataObject owner)
		{
			// A null basedOn funnels creation through the two-argument overload.
			return SalesDocumentOptions(owner, null);
		}

		/// <summary>
		/// Creates a transient <see cref="SalesDocumentOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="basedOn"></param>
		/// <returns></returns>
		public virtual SalesDocumentOptions SalesDocumentOptions(DataObject owner, SalesDocumentOptions basedOn)
		{
			// basedOn is typed as SalesDocumentOptions, so only options of that type can serve as
			// a base.
			return Session.CreateObject<SalesDocumentOptions>(owner, basedOn);
		}

		/// <summary>
		/// Creates a transient <see cref="InvoiceOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns></returns>
		public virtual InvoiceOptions InvoiceOptions(DataObject owner)
		{
			// A null basedOn funnels creation through the two-argument overload.
			return InvoiceOptions(owner, null);
		}

		/// <summary>
		/// Creates a transient <see cref="InvoiceOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="basedOn"></param>
		/// <returns></returns>
		public virtual InvoiceOptions InvoiceOptions(DataObject owner, InvoiceOptions basedOn)
		{
			// basedOn must be InvoiceOptions or null.
			return Session.CreateObject<InvoiceOptions>(owner, basedOn);
		}

		/// <summary>
		/// Creates a transient <see cref="CreditNoteOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns></returns>
		public virtual CreditNoteOptions CreditNoteOptions(DataObject owner)
		{
			// A null basedOn funnels creation through the two-argument overload.
			return CreditNoteOptions(owner, null);
		}

		/// <summary>
		/// Creates a transient <see cref="CreditNoteOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="basedOn"></param>
		/// <returns></returns>
		public virtual CreditNoteOptions CreditNoteOptions(DataObject owner, CreditNoteOptions basedOn)
		{
			// basedOn must be CreditNoteOptions or null.
			return Session.CreateObject<CreditNoteOptions>(owner, basedOn);
		}

		/// <summary>
		/// Creates a transient <see cref="QuoteOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns></returns>
		public virtual QuoteOptions QuoteOptions(DataObject owner)
		{
			// A null basedOn funnels creation through the two-argument overload.
			return QuoteOptions(owner, null);
		}

		/// <summary>
		/// Creates a transient <see cref="QuoteOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="basedOn"></param>
		/// <returns></returns>
		public virtual QuoteOptions QuoteOptions(DataObject owner, QuoteOptions basedOn)
		{
			// basedOn must be QuoteOptions or null.
			return Session.CreateObject<QuoteOptions>(owner, basedOn);
		}

		/// <summary>
		/// Creates a transient <see cref="SalesOrderOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns></returns>
		public virtual SalesOrderOptions SalesOrderOptions(DataObject owner)
		{
			// A null basedOn funnels creation through the two-argument overload.
			return SalesOrderOptions(owner, null);
		}

		/// <summary>
		/// Creates a transient <see cref="SalesOrderOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="basedOn"></param>
		/// <returns></returns>
		public virtual SalesOrderOptions SalesOrderOptions(DataObject owner, SalesOrderOptions basedOn)
		{
			// basedOn must be SalesOrderOptions or null.
			return Session.CreateObject<SalesOrderOptions>(owner, basedOn);
		}

		/// <summary>
		/// Creates a transient <see cref="DeliveryNoteOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns></returns>
		public virtual DeliveryNoteOptions DeliveryNoteOptions(DataObject owner)
		{
			// A null basedOn funnels creation through the two-argument overload.
			return DeliveryNoteOptions(owner, null);
		}

		/// <summary>
		/// Creates a transient <see cref="DeliveryNoteOptions" /> that may be persisted with <see cref="IDataService.PersistObject(DataObjects.NET.IDataObject)" />.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="basedOn"></param>
		/// <returns></returns>
		public virtual DeliveryNoteOptions DeliveryNoteOptions(DataObject owner, DeliveryNoteOptions basedOn)
		{
			// basedOn must be DeliveryNoteOptions or null.
			return Session.CreateObject<DeliveryNoteOptions>(owner, basedOn);
		}

		/// <summary>
		/// Creates a transient <see cref="ReminderTerms" />.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual ReminderTerms ReminderTerms(DataObjectCollection<ReminderTerms> collection, string name)
		{
			// The name is forwarded unchecked. Duplicate terms in the collection are not prevented
			// here.
			return Session.CreateObject<ReminderTerms>(collection, name);
		}

		/// <summary>
		/// Creates a transient <see cref="Quote" />.
		/// </summary>
		/// <param name="companyProfile"></param>
		/// <returns></returns>
		public virtual Quote Quote(CompanyProfile companyProfile)
		{
			// No number series is passed, unlike the overload below.
			return Session.CreateObject<Quote>(companyProfile);
		}

		/// <summary>
		/// Creates a transient <see cref="Quote" />.
		/// </summary>
		/// <param name="companyProfile"></param>
		/// <param name="numberSeries"></param>
		/// <returns></returns>
		public virtual Quote Quote(CompanyProfile companyProfile, NumberSeries numberSeries)
		{
			// numberSeries is forwarded as given. It is not checked here that its usage suits
			// quotes.
			return Session.CreateObject<Quote>(companyProfile, numberSeries);
		}

		/// <summary>
		/// Creates a transient <see cref="EmailTemplate"/>.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <param name="subject"></param>
		/// <param name="body"></param>
		/// <returns></returns>
		public virtual EmailTemplate EmailTemplate(DataObjectCollection<EmailTemplate> collection, string name, string subject, string body)
		{
			// subject and body are forwarded as plain strings. No placeholders are expanded here.
			return Session.CreateObject<EmailTemplate>(collection, name, subject, body);
		}
	}
}
