/*
 * Shows one customer's details. When the selected object changes, ObjectController loads it inside
 * a transaction and calls OnLoadObject. OnLoadObject binds the view and fills the billing and
 * delivery address pickers, the phone numbers and the email addresses. Each address picker gets a
 * callback that writes the chosen address back onto the selected customer.
 */
using System;
using DataObjects.NET;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Customers {
	public class CustomerDetailsController : ObjectController {
		public CustomerDetailsController(ICustomerDetailsView view) : base(view) {
		}

		public ICustomerDetailsView View {
			get { return (ICustomerDetailsView) base.View; }
		}

		public override Type ObjectType {
			get { return typeof (Customer); }
		}

        protected override void OnLoadObject(DataObject obj)
        {
            var customer = (Customer) obj;
            View.SetDataBinding(customer);
            if (null == customer) {
                // With no customer the sub-views are cleared, and the address callbacks do nothing
                // because there is no customer to update.
                View.BillingAddress.Load(null, null, a => { });
                View.DeliveryAddress.Load(null, null, a => { });
                View.PhoneNumbers.LoadPhoneNumbers(null);
                View.EmailAddresses.LoadEmailAddresses(null);
            }
            else {
                View.BillingAddress.Load(customer.Addresses, customer.BillingAddress, UseBillingAddress);
                View.DeliveryAddress.Load(customer.Addresses, customer.DeliveryAddress, UseDeliveryAddress);
                View.PhoneNumbers.LoadPhoneNumbers(customer.PhoneNumbers);
                View.EmailAddresses.LoadEmailAddresses(customer.EmailAddresses);
            }
            base.OnLoadObject(obj);
        }

		/// <summary>
		/// The cast assumes a Customer is still selected when the picker calls back.
		/// </summary>
		private void UseDeliveryAddress(Address address)
		{
			((Customer) SelectedObject).DeliveryAddress = address;
		}

		private void UseBillingAddress(Address address)
		{
			((Customer) SelectedObject).BillingAddress = address;
		}
		
	}
}
