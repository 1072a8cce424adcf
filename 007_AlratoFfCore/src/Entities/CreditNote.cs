namespace Alrato.Ff.Core.Entities
{
	using DataObjects.NET;
	using DataObjects.NET.Attributes;
	using Alrato.Common;
	using Alrato.Common;
	using Alrato.Data;
	using Alrato.Data.Entities;
	using Alrato.Data;
	using Alrato.Ff.Core.Services;

	/// <summary>
	/// Represents a credit note.
	/// </summary>
	public abstract class CreditNote : SalesDocument, ITurnoverDocument
	{
		#region Properties

		[SelfReferenceAllowed]
		public abstract IAccountEntry ClosingEntry { get; }

		[PairTo(typeof(IAccountEntry), "ClosingEntry")]
		public abstract DataObjectCollection<IAccountEntry> ClosedEntries { get; }

		/// <summary>
		/// Gets the status of this entry.
		/// </summary>
		public abstract AccountEntryStatus AccountStatus { get; }

		/// <summary>
		/// Gets the amount of this entry.
		/// </summary>
		public abstract decimal AccountAmount { get; }

		[PairTo(typeof (Reminder), "AccountEntries")]
		public abstract DataObjectCollection<Reminder> Reminders { get; }

		#endregion
		
		#region Methods

		protected virtual void OnCreate(CompanyProfile companyProfile)
		{
			// Credit notes always take their numbers from the credit-note number series in the
			// company profile.
			OnCreate(companyProfile, companyProfile.CreditNoteOptions.NumberSeries);
		}

		protected override string GetDefaultMessage1(Alrato.Ff.Core.Entities.Customer customer)
		{
			// Resolved from the customer passed in.
			return ResolveCreditNoteSetting<string>(customer, o => o.Message1);
		}

		protected override string GetDefaultMessage2(Alrato.Ff.Core.Entities.Customer customer)
		{
			return ResolveCreditNoteSetting<string>(customer, o => o.Message2);
		}

		/// <summary>
		/// Gets the names of closing entries.
		/// </summary>
		/// <value>The names of the closing.</value>
		[NotPersistent]
		public virtual string ClosingEntriesNames
		{
			get { return Session.GetService<AccountService>().GetClosingEntriesNames(this); }
		}

		/// <summary>
		/// Gets the net turnover.
		/// </summary>
		/// <value>The net turnover.</value>
		[NotPersistent]
		public virtual decimal TurnoverNet
		{
			// Credit notes reduce turnover, so each turnover figure is the negated document total.
			get { return -NetTotal; }
		}

		/// <summary>
		/// Gets the VAT turnover.
		/// </summary>
		/// <value>The VAT turnover.</value>
		[NotPersistent]
		public virtual decimal TurnoverVat
		{
			get { return -VatTotal; }
		}

		/// <summary>
		/// Gets the gross turnover.
		/// </summary>
		/// <value>The gross turnover.</value>
		[NotPersistent]
		public virtual decimal TurnoverGross
		{
			get { return -GrossTotal; }
		}

		/// <summary>
		/// Gets the last reminder.
		/// </summary>
		/// <value>The last reminder or <see langword="null"/> if there are no reminders.</value>
		[NotPersistent]
		public virtual Reminder LastReminder
		{
			get { return Session.GetService<AccountService>().GetLastReminder(this); }
		}

		public virtual void SetClosingItem(IAccountEntry closingEntry)
		{
			SetProtectedProperty("ClosingEntry", closingEntry);
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Creates a new item related to this document.
		/// </summary>
		protected override Item CreateItem()
		{
			return Session.CreateObject<CreditNoteItem>(this);
		}

		/// <summary>
		/// Gets the document layout that should be used by default when printing the document.
		/// </summary>
		/// <returns>The document layout.</returns>
		public override DocumentLayout GetDefaultDocumentLayout(Alrato.Ff.Core.Entities.Customer customer)
		{
			return ResolveCreditNoteSetting<DocumentLayout>(customer, o => o.Layout);
		}

		/// <summary>
		/// Gets the e-mail template that should be used by default when sending the document.
		/// </summary>
		/// <returns>The e-mail template.</returns>
		public override EmailTemplate GetDefaultEmailTemplate(Alrato.Ff.Core.Entities.Customer customer)
		{
			return ResolveCreditNoteSetting<EmailTemplate>(customer, o => o.EmailTemplate);
		}

		protected override void OnPropertyChanged(string name, Culture culture, object value)
		{
			// The account amount follows the gross total with the opposite sign, so a 100.00
			// credit note is booked as -100.00.
			if (name == "GrossTotal")
				SetProtectedProperty("AccountAmount", -GrossTotal);
			base.OnPropertyChanged(name, culture, value);
		}

		#endregion
	}
}
