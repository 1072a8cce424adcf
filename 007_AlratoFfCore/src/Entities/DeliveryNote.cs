using DataObjects.NET;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Delivery document that records a separate billing address so it can later be invoiced.
	/// </summary>
	public abstract class DeliveryNote : ItemsDocument
	{
		[BlockDeletion]
		public abstract Address BillingAddress { get; set; }

		protected override Item CreateItem()
		{
			return Session.CreateObject<DeliveryNoteItem>(this);
		}

		protected virtual void OnCreate(CompanyProfile companyProfile)
		{
			OnCreate(companyProfile, companyProfile.DeliveryNoteOptions.NumberSeries);
		}

		protected override string GetDefaultMessage1(Customer customer)
		{
			// These two defaults read the given customer's settings.
			return ResolveDeliveryNoteSetting(customer, o => o.Message1);
		}

		protected override string GetDefaultMessage2(Customer customer)
		{
			return ResolveDeliveryNoteSetting(customer, o => o.Message2);
		}

		/// <summary>
		/// Gets the default documentLayout for this document.
		/// </summary>
		public override DocumentLayout GetDefaultDocumentLayout(Customer customer)
		{
			return ResolveDeliveryNoteSetting(customer, o => o.Layout);
		}

		/// <summary>
		/// Gets the default email template for this document.
		/// </summary>
		/// <param name="customer">The customer.</param>
		/// <returns></returns>
		public override EmailTemplate GetDefaultEmailTemplate(Customer customer)
		{
			return ResolveDeliveryNoteSetting(customer, o => o.EmailTemplate);
		}

		/// <summary>
		/// Creates an invoice of this delivery part. Only this document's content will 
		/// be copied to the new invoice.
		/// </summary>
		/// <param name="numberSeries">The number series to create the invoice with.</param>
		/// <returns></returns>
		public virtual Invoice CreateInvoice(NumberSeries numberSeries)
		{
			// Copies only this document's content; the invoice bills to the billing address and
			// delivers to the delivery address.
			var invoice = (Invoice) CreateEmptyCopy(numberSeries, typeof(Invoice));
			CopyContent(invoice);
			invoice.Address = BillingAddress ?? Address; // billing address can be null if no Customer is assigned
			invoice.DeliveryAddress = Address;
			return invoice;
		}

		protected override void OnChangeCustomer(Customer newCustomer)
		{
			base.OnChangeCustomer(newCustomer);
			// The billing address is replaced only when it is missing or belongs to another
			// customer, and a snapshot copy is taken.
			if (BillingAddress == null || BillingAddress.Owner != newCustomer)
			{
				BillingAddress = newCustomer == null || newCustomer.BillingAddress == null ? null : newCustomer.BillingAddress.GetSnapshot();
			}
		}

		protected override void OnPropertyChanged(string name, Culture culture, object value)
		{
			// Only snapshot addresses are accepted, so later edits to the customer's address leave
			// this document unchanged.
			if (name == "BillingAddress" && value != null && !BillingAddress.IsSnapshot)
				throw new System.InvalidOperationException("The billing address is not a snapshot");
			base.OnPropertyChanged(name, culture, value);
		}
	}
}
