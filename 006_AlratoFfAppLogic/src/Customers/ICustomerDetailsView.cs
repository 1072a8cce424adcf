/*
 * Contract for the customer details view, with sub-controllers for billing and delivery addresses,
 * phone numbers and e-mail addresses.
 */
namespace Alrato.Ff.App.Logic.Customers
{
	using Alrato.Ff.App.Logic.Shared;
	using Alrato.Ff.Core.Entities;

	public interface ICustomerDetailsView : IControlView
	{
		CustomerDetailsController Controller { get; }
		AddressChooserController BillingAddress { get;  }
		AddressChooserController DeliveryAddress { get; }
		PhoneNumbersController PhoneNumbers { get; }
		EmailAddressesController EmailAddresses { get; }
		/// <summary>
		/// Binds the view's fields to the given customer.
		/// </summary>
		void SetDataBinding(Customer customer);
	}
}
