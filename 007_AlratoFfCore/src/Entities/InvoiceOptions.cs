using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Custom behaviors for invoices of a particular customer.
	/// </summary>
	public abstract class InvoiceOptions : DocumentOptionsBase
	{
		/// <summary>
		/// Gets or sets the default payment terms.
		/// </summary>
		[BlockDeletion, Nullable(true)]
		public abstract PaymentTerms PaymentTerms { get; set; }

		/// <summary>
		/// Gets the resolved <see cref="PaymentTerms"/>.
		/// </summary>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty, TOptions}"/>
		[NotPersistent]
		public virtual PaymentTerms PaymentTermsResolved
		{
			// This may still be null when no options in the chain set payment terms.
			get { return Resolve(o => o.PaymentTerms); }
		}

		/// <summary>
		/// Same fallback lookup as in the sales options, for the invoice properties.
		/// </summary>
		public virtual T Resolve<T>(GetTypeMemberValueHandler<T, InvoiceOptions> propertyHandler)
		{
			return FallbackHelper.Get(this, propertyHandler);
		}

		// Constructors

		/// <exclude />
		protected InvoiceOptions()
		{
		}
	}
}
