using System;
using System.ComponentModel;
using System.Globalization;
using System.Security;
using System.Text;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Security;
using Alrato.Common;
using Alrato.Common.Exceptions;
using Alrato.Common;
using Alrato.Data;
using Alrato.Data.Entities;
using Alrato.Data.Services;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Properties;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Base class for all business documents such as <see cref="Quote"/>, <see cref="Invoice"/> etc.
	/// </summary>
	[Abstract]
	public abstract class Voucher : EntityBase
	{
		/// <summary>
		/// Gets the company profile who has issued this object.
		/// </summary>
		/// <value>The <see cref="CompanyProfile"/> who has issued this object.</value>
		public abstract CompanyProfile CompanyProfile { get; }

		/// <summary>
		/// Gets or sets the bit-array which can alter the behaviour of this object.
		/// </summary>
		/// <value>
		/// <para>The <see cref="BitArray8"/> where the bytes have the following meaning: </para>
		/// <para>Byte 0: Bit 0 - 3: The type of <see cref="VatMode"/>; </para>
		/// <para>Byte 0: Bit 4 - 7: The type of <see cref="DocumentVatMode"/>;</para>
		/// <para>Byte 1: Bit 3: <see cref="Payed"/>; Bit 4: <see cref="AllowPing"/>; Bit 5: <see cref="IsCredit"/>; Bit 6: <see cref="AsShipped"/>.</para>
		/// </value>
		protected abstract VoucherOptions Options { get; set; }

		/// <summary>
		/// Gets or sets the customer for who this object has been created.
		/// </summary>
		/// <value>The <see cref="Customer"/>.</value>
		/// <exception cref="ArgumentNullException">The given object of type <see cref="Customer"/> is <c>null</c>.</exception>
		[BlockDeletion]
		public abstract Customer Customer { get; set; }

		/// <summary>
		/// Gets the date when this object has been created.
		/// </summary>
		/// <value>The creation date.</value>
		public abstract DateTime DateCreated { get; }

		/// <summary>
		/// Gets or sets the date for this object.
		/// </summary>
		/// <value>The date when this object has been created in the applications context.</value>
		public abstract DateTime Date { get; set; }

		/// <summary>
		/// Gets the <see cref="NumberSeries"/> to which this object belongs.
		/// </summary>
		/// <value>The <see cref="NumberSeries"/>.</value>
		[Nullable(false), BlockDeletion]
		public abstract NumberSeries NumberSeries { get; }
		
		/// <summary>
		/// Gets the number of this object.
		/// </summary>
		/// <value>The number.</value>
		[Indexed]
		public abstract int Number { get; }

		/// <summary>
		/// Gets or sets the comments for this object.
		/// </summary>
		/// <value>The comments.</value>
		/// <remarks>As this is a public property it can be used for displaying the comments in the user-interface.
		/// However, it's intention is to be used when preparing a document for print.</remarks>
		[SqlType(SqlType.Text)]
		public abstract string Comments { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is locked.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is locked; otherwise, <c>false</c>.
		/// </value>
		[NotPersistent]
		public abstract bool IsLocked { get; }

		/// <summary>
		/// Adds an <see cref="VoucherOptions"/> to the <see cref="Options"/> of this <see cref="Voucher"/>.
		/// </summary>
		/// <param name="option">The <see cref="VatMode"/> to add.</param>
		protected internal virtual void AddOption(VoucherOptions option)
		{
			// Setting a flag that is already present leaves Options unchanged, so repeated calls
			// are harmless.
			Options |= option;
		}

		/// <summary>
		/// Removes an <see cref="VoucherOptions"/> from the <see cref="Options"/> of this <see cref="Voucher"/>.
		/// </summary>
		/// <param name="option">The <see cref="VatMode"/> to remove.</param>
		protected internal virtual void RemoveOption(VoucherOptions option)
		{
			// Subtracting only the bits that are actually set clears the given flags without
			// disturbing others; a plain subtraction of the option would borrow into other bits
			// when the flag is absent.
			Options -= Options & option;
		}
		
		/// <summary>
		/// Gets the type description of this instance.
		/// </summary>
		/// <value>A string representing the type description of this instance.</value>
		/// <seealso cref="GetVoucherName(NounOptions)"/>
		/// <seealso cref="GetVoucherName(System.Type ,NounOptions)" />
		[NotPersistent]
		public virtual string VoucherType
		{
			// Uses the same noun options as GetVoucherName(Type), so the instance and static
			// descriptions agree.
			get { return GetVoucherName(NounOptions.Plural | NounOptions.InSentence | NounOptions.Specific); }
		}
		
		/// <summary>
		/// Gets a value indicating whether the document represented by this instance can be removed using the FF framework.
		/// </summary>
		/// <value>
		/// <c>true</c> if this object can be removed using the FF framework; otherwise, <c>false</c>.
		/// </value>
		/// <seealso cref="OnRemove"/>
		[NotPersistent]
		public virtual bool AllowDelete
		{
			get { return !IsLocked; }
		}

		/// <summary>
		/// Gets a description of <see cref="Voucher"/> from this instance in the current <see cref="CultureInfo">culture</see> of the associated <see cref="DataObjects.NET.Session"/>.
		/// </summary>
		/// <param name="options">The options.</param>
		/// <returns>the description of <see cref="Voucher"/>.</returns>
		public virtual string GetVoucherName(NounOptions options)
		{
			// Uses the session culture rather than the UI culture, so the text follows the data
			// session's language.
			return GetVoucherName(Type.SourceType, Session.Culture.Info, options);
		}

		/// <summary>
		/// Gets a description of the given type of <see cref="Voucher"/> using <see cref="NounOptions.Plural"/>, <see cref="NounOptions.InSentence"/> and <see cref="NounOptions.Specific"/> options, and the <see cref="CultureInfo.CurrentUICulture" />.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>The description string of the given type.</returns>
		public static string GetVoucherName(Type type)
		{
			return GetVoucherName(type, NounOptions.Plural | NounOptions.InSentence | NounOptions.Specific);
		}

		/// <summary>
		/// Gets a description of the given type of <see cref="Voucher"/> using <see cref="CultureInfo.CurrentUICulture" /> as culture.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="options">The options.</param>
		/// <returns>@string the description of the given type.</returns>
		public static string GetVoucherName(Type type, NounOptions options)
		{
			return GetVoucherName(type, CultureInfo.CurrentUICulture, options);
		}

		/// <summary>
		/// Gets a description of <see cref="Voucher"/> from the given <paramref name="type"/> in the <paramref name="culture"/>.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="culture">The culture.</param>
		/// <param name="options">The options.</param>
		/// <returns>the description of <see cref="Voucher"/>.</returns>
		public static string GetVoucherName(Type type, CultureInfo culture, NounOptions options)
		{
			// The options argument is not used here; the result depends only on the type name and
			// culture, and is null when no resource exists for that type name.
			return Resources.ResourceManager.GetString(type.Name, culture);
		}

		/// <summary>
		/// Raises the <see cref="EntityBase.Create">DO.NET Create event</see>.
		/// </summary>
		/// <param name="numberSeries">The number series to associate this document with.</param>
		protected virtual void OnCreate(CompanyProfile companyProfile, NumberSeries numberSeries)
		{
			// The series is checked before the license so that a wrong argument is reported even
			// for unlicensed companies.
			if(numberSeries == null)
				throw new ArgumentNullException("numberSeries");
			if(!numberSeries.AllowUsage(this))
				throw new ArgumentException("Given number series may not be used for this document type", "numberSeries");

			// Dont create if company doesn't have a valid license
			if(companyProfile.CurrentLicense == null)
				throw new ValidLicenseNotFoundException(companyProfile);

			// Order matters: CompanyProfile and NumberSeries must be set before the number is
			// drawn, and the number is drawn only after every check has passed, so a failed create
			// consumes no number.
			SetProtectedProperty("CompanyProfile", companyProfile);
			SetProtectedProperty("DateCreated", DateTime.Now);
			SetProtectedProperty("NumberSeries", numberSeries);
			// Draws the next number from the series, so each created voucher advances the series
			// counter.
			SetProtectedProperty("Number", numberSeries.GetNextNumber(Type, "Number"));
			// Date defaults to today without time, while DateCreated keeps the full timestamp.
			Date = DateTime.Today;
		}

		/// <summary>
		/// Raises the <see cref="EntityBase.Create">DO.NET Create event</see>.
		/// </summary>
        protected override void OnCreate()
		{
			// The parameterless create is blocked; vouchers must be created through an overload
			// that supplies a company profile and number series.
			throw new UseOfInvalidConstructorException(Type.SourceType);
		}

		/// <summary>
		/// Raises the <see cref="EntityBase.Remove">DO.NET Remove event</see>.
		/// </summary>
		protected override void OnRemove()
		{
			if(!AllowDelete)
				throw new ObjectCannotBeDeletedException(this);

			// Only the most recently issued number is handed back. For example, with NextNumber
			// 42, removing number 41 resets NextNumber to 41, while removing number 40 leaves a
			// gap.
			if (Number == NumberSeries.NextNumber - 1)
				NumberSeries.NextNumber = Number;

			base.OnRemove();
		}

		/// <summary>
		/// Raises the <see cref="DataObjects.NET.DataObject.SetProperty"/> method.
		/// </summary>
		/// <param name="name">The name of the property to set.</param>
		/// <param name="culture">The culture of the property.</param>
		/// <param name="value">The value to be assigned to the property.</param>
		protected override void OnSetProperty(string name, Culture culture, object value)
		{
			// During removal the lock check and customer handling are skipped, so locked vouchers
			// can still clear their fields while being deleted.
			if (!IsRemoving)
			{
				// Schema upgrades may write to locked vouchers.
				if (IsFieldLocked(name) && !DataConnectionBase.IsUpgrading)
					throw new ObjectIsLockedException(this);

				// Runs before the base assignment, so OnChangeCustomer still sees the old Customer
				// value.
				if (name == "Customer")
					OnChangeCustomer((Customer)value);
			}

			base.OnSetProperty(name, culture, value);
		}

		protected override void OnPropertyContentChanged(string name, Culture culture, object value)
		{
			// Every content change raises a change notification for this voucher before the base
			// handling runs.
			Session.GetService<EventService>().ChangedEvent(this);

			base.OnPropertyContentChanged(name, culture, value);
		}

		/// <summary>
		/// Gets a value indicating whether the field (property) of the implementor is locked regarding any modification.
		/// </summary>
		/// <param name="name">The name of the field in question.</param>
		/// <returns><c>true</c> if the field cannot be modified; otherwise, <c>false</c>.</returns>
		protected virtual bool IsFieldLocked(string name)
		{
			// These fields stay writable on locked vouchers so that notes, account closing and
			// option flags can change after issue.
			return IsLocked && name != "PrivateNotes" && name != "ClosingEntry" && name != "AccountStatus" && name != "Options";
		}


		/// <summary>
		/// Called when the customer for this document has been changed.
		/// </summary>
		/// <param name="newCustomer">The new customer.</param>
		protected virtual void OnChangeCustomer(Customer newCustomer)
		{
		}

		/// <summary>
		/// Raises the <see cref="DataObjectChange.PropertyChanged"/> method.
		/// </summary>
		/// <param name="name">The name of the property that was changed.</param>
		/// <param name="culture">The culture of the changed property (can be <see langword="null"/>).</param>
		/// <param name="value">The new value of the changed property.</param>
		/// <seealso cref="OnSetProperty"/>
		/// <seealso cref="OnPropertyChanging"/>
		protected override void OnPropertyChanged(string name, Culture culture, object value)
		{
			// Keeps ClosingEntry and AccountStatus consistent for account entries: a closing entry
			// implies Closed, and Closed requires a closing entry.
			IAccountEntry accountEntry = this as IAccountEntry;
			if (accountEntry != null)
			{
				// Clearing the closing entry reopens a closed entry. Setting one is allowed only
				// from Open; any other status throws.
				if (name == "ClosingEntry")
				{
					AccountEntryStatus status = accountEntry.AccountStatus;
					if (value == null)
					{
						if (status == AccountEntryStatus.Closed)
							SetProtectedProperty("AccountStatus", AccountEntryStatus.Open);
					}
					else if (status == AccountEntryStatus.Open)
						SetProtectedProperty("AccountStatus", AccountEntryStatus.Closed);
					else
						throw new AccountStatusIsNotOpenException();
				}
				// Also runs when the ClosingEntry branch above has just set AccountStatus, so that
				// nested change is checked against the same rule.
				if(name == "AccountStatus")
				{
					IAccountEntry closingEntry = accountEntry.ClosingEntry;
					AccountEntryStatus status = accountEntry.AccountStatus;
					if (closingEntry != null && status != AccountEntryStatus.Closed)
						throw new AccountEntryIsClosedException();
					if (closingEntry == null && status == AccountEntryStatus.Closed)
						throw new InvalidOperationException(Resources.NoClosingItemSetException);
				}
			}

			base.OnPropertyChanged(name, culture, value);
		}

		/// <summary>
		/// Returns a string that represents the current <see cref="Voucher"/>.
		/// </summary>
		/// <returns>A string that represents the current <see cref="Voucher"/>.</returns>
		public override string ToString()
		{
			return Name;
		}
		/// <summary>
		/// Gets the name of the instance.
		/// </summary>
		/// <value> The name of the instance.</value>
		[NotPersistent, OrderByFields("ID")]
		public virtual string Name
		{
            get { return string.Format(CultureInfo.CurrentCulture, "{0} {1}", GetVoucherName(NounOptions.Plural | NounOptions.InSentence | NounOptions.Specific), Number); }
		}

		/// <summary>
		/// Gets the parent object for security informations (e.g. permission).
		/// </summary>
		/// <value>The parent object, or <c>null</c> if is root object.</value>
		public override DataObjects.NET.DataObject SecurityParent
		{
			get
			{
				// Security is disabled so that reading CompanyProfile cannot itself fail a
				// permission check while permissions are being resolved.
				using (CreateSecurityDisabler())
				{
					return CompanyProfile ?? base.SecurityParent;
				}
			}
		}

		/// <summary>
		/// Resolves the <see cref="OptionsBase"/> of its parent (<see cref="CompanyProfile"/> or <see cref="Customer"/>) object using a handler method.
		/// </summary>
		/// <typeparam name="T">The return type, which should come from the <see cref="Options"/> type returned by the handler.</typeparam>
		/// <param name="customer">The <see cref="Customer"/> to resolve the documents options from.</param>
		/// <param name="handler">The handler.</param>
		/// <returns></returns>
		[Transactional(TransactionMode.Off)]
		public T ResolveDocumentSetting<T>(Customer customer, GetTypeMemberValueHandler<T, DocumentOptions> handler)
		{
			// Customer settings are resolved first. The company profile is used only when no
			// customer is given, so a null customer is a valid input.
			if (customer!=null)
				return customer.DocumentOptions.Resolve(handler);

			return CompanyProfile.DocumentOptions.Resolve(handler);
		}

		/// <summary>
		/// Resolves the <see cref="OptionsBase"/> of its parent (<see cref="CompanyProfile"/> or <see cref="Customer"/>) object using a handler method.
		/// </summary>
		/// <typeparam name="T">The return type, which should come from the <see cref="Options"/> type returned by the handler.</typeparam>
		/// <param name="customer">The <see cref="Customer"/> to resolve the documents options from.</param>
		/// <param name="handler">The handler.</param>
		/// <returns></returns>
		[Transactional(TransactionMode.Off)]
		public T ResolveQuoteSetting<T>(Customer customer, GetTypeMemberValueHandler<T, QuoteOptions> handler)
		{
			if (customer!=null)
				return customer.QuoteOptions.Resolve(handler);

			return CompanyProfile.QuoteOptions.Resolve(handler);
		}

		/// <summary>
		/// Resolves the <see cref="OptionsBase"/> of its parent (<see cref="CompanyProfile"/> or <see cref="Customer"/>) object using a handler method.
		/// </summary>
		/// <typeparam name="T">The return type, which should come from the <see cref="Options"/> type returned by the handler.</typeparam>
		/// <param name="customer">The <see cref="Customer"/> to resolve the documents options from.</param>
		/// <param name="handler">The handler.</param>
		/// <returns></returns>
		[Transactional(TransactionMode.Off)]
		public T ResolveSalesDocumentSetting<T>(Customer customer, GetTypeMemberValueHandler<T, SalesDocumentOptions> handler)
		{
			if (customer!=null)
				return customer.SalesDocumentOptions.Resolve(handler);

			return CompanyProfile.SalesDocumentOptions.Resolve(handler);
		}

		/// <summary>
		/// Resolves the <see cref="OptionsBase"/> of its parent (<see cref="CompanyProfile"/> or <see cref="Customer"/>) object using a handler method.
		/// </summary>
		/// <typeparam name="T">The return type, which should come from the <see cref="Options"/> type returned by the handler.</typeparam>
		/// <param name="customer">The <see cref="Customer"/> to resolve the documents options from.</param>
		/// <param name="handler">The handler.</param>
		/// <returns></returns>
		[Transactional(TransactionMode.Off)]
		public T ResolveDeliveryNoteSetting<T>(Customer customer, GetTypeMemberValueHandler<T, DeliveryNoteOptions> handler)
		{
			if (customer!=null)
				return customer.DeliveryNoteOptions.Resolve(handler);

			return CompanyProfile.DeliveryNoteOptions.Resolve(handler);
		}

		/// <summary>
		/// Resolves the <see cref="OptionsBase"/> of its parent (<see cref="CompanyProfile"/> or <see cref="Customer"/>) object using a handler method.
		/// </summary>
		/// <typeparam name="T">The return type, which should come from the <see cref="Options"/> type returned by the handler.</typeparam>
		/// <param name="customer">The <see cref="Customer"/> to resolve the documents options from.</param>
		/// <param name="handler">The handler.</param>
		/// <returns></returns>
		[Transactional(TransactionMode.Off)]
		public T ResolveSalesOrderSetting<T>(Customer customer, GetTypeMemberValueHandler<T, SalesOrderOptions> handler)
		{
			if (customer!=null)
				return customer.SalesOrderOptions.Resolve(handler);

			return CompanyProfile.SalesOrderOptions.Resolve(handler);
		}

		/// <summary>
		/// Resolves the <see cref="OptionsBase"/> of its parent (<see cref="CompanyProfile"/> or <see cref="Customer"/>) object using a handler method.
		/// </summary>
		/// <typeparam name="T">The return type, which should come from the <see cref="Options"/> type returned by the handler.</typeparam>
		/// <param name="customer">The <see cref="Customer"/> to resolve the documents options from.</param>
		/// <param name="handler">The handler.</param>
		/// <returns></returns>
		[Transactional(TransactionMode.Off)]
		public T ResolveInvoiceSetting<T>(Customer customer, GetTypeMemberValueHandler<T, InvoiceOptions> handler)
		{
			if (customer!=null)
				return customer.InvoiceOptions.Resolve(handler);

			return CompanyProfile.InvoiceOptions.Resolve(handler);
		}

		/// <summary>
		/// Resolves the <see cref="OptionsBase"/> of its parent (<see cref="CompanyProfile"/> or <see cref="Customer"/>) object using a handler method.
		/// </summary>
		/// <typeparam name="T">The return type, which should come from the <see cref="Options"/> type returned by the handler.</typeparam>
		/// <param name="customer">The <see cref="Customer"/> to resolve the documents options from.</param>
		/// <param name="handler">The handler.</param>
		/// <returns></returns>
		[Transactional(TransactionMode.Off)]
		public T ResolveCreditNoteSetting<T>(Customer customer, GetTypeMemberValueHandler<T, CreditNoteOptions> handler)
		{
			if (customer != null)
				return customer.CreditNoteOptions.Resolve(handler);

			return CompanyProfile.CreditNoteOptions.Resolve(handler);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Voucher"/> class.
		/// </summary>
        protected Voucher()
		{
		}
	}
}
