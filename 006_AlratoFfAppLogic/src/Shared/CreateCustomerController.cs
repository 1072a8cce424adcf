using System;
using DataObjects.NET;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;
using CoreResources = Alrato.Ff.Core.Properties.Resources;

namespace Alrato.Ff.App.Logic.Shared {
	/// <summary>
	/// Controller for the <see cref="CreateCustomerControl"/>.
	/// </summary>
	public class CreateCustomerController : ControlControllerBase {
		#region Private/Internal fields

		private CustomerCreatedHandler created;
		private EventHandler cancel;

		#endregion Private/Internal fields

		#region Public/Protected Methods

		/// <summary>
		/// Creates a new instance of <see cref="CreateCustomerController"/>
		/// </summary>
		/// <param name="view">The view used for the <see cref="CreateCustomerController"/>.</param>
		public CreateCustomerController(ICreateCustomerView view) : base(view) { }

		#endregion Public/Protected Methods

		#region Public Properties

		/// <summary>
		/// Gets the view used by this controller.
		/// </summary>
		new public ICreateCustomerView View {
			get { return (ICreateCustomerView) base.View; }
		}

		/// <summary>
		/// Occurs when the customer has been created.
		/// </summary>
		public event CustomerCreatedHandler CustomerCreated {
			add { created = (CustomerCreatedHandler) Delegate.Combine(created, value); }
			remove { created = (CustomerCreatedHandler) Delegate.Remove(created, value); }
		}

		#endregion Public Properties
		#region Private/Internal Methods

		/// <summary>
		/// Called when the user clicks the "Create" button.
		/// </summary>
		/// <param name="customerNumber">The customer number of the new customer (if any).</param>
		/// <param name="salutation">The salutation for the new customer (if any).</param>
		/// <param name="name">The name for the new customer.</param>
		/// <param name="adr1">Address part 1 for the new customer (if any).</param>
		/// <param name="adr2">Address part 2 for the new customer (if any).</param>
		/// <param name="postalCode">Postal code for the new customer (if any).</param>
		/// <param name="city">City for the new customer (if any).</param>
		/// <param name="country">Country (if any).</param>
		/// <param name="contactPerson">Contact person (if any).</param>
		/// <param name="phone">Phone number (if any).</param>
		/// <param name="cellPhone">Cell phone number (if any).</param>
		/// <param name="telefax">Telefax number (if any).</param>
		/// <param name="email">Email address (if any).</param>
		/// <param name="vatZone">Vat zone (if any).</param>
		/// <param name="vatNumber">VAT number (if any).</param>
		public void OnCreate(int? customerNumber, string salutation, string name, string adr1, string adr2, string postalCode,
			string city, string country, string contactPerson, string phone, string cellPhone, string telefax, string email,
			VatZone vatZone, string vatNumber) {
			TryExecTransactionally(() => {
				ContextService cs = ShellController.Context;
				// A null number lets Create.Customer pick the number; otherwise the given number
				// is used.
				Customer cust = customerNumber == null ? Create.Customer(cs.CompanyProfile, name) : Create.Customer(cs.CompanyProfile, name, customerNumber.Value);
				cust.Salutation = salutation;
				cust.VatNumber = vatNumber;
				// A billing address is created only if at least one address field is filled;
				// vatZone alone does not create one.
				if(!string.IsNullOrEmpty(adr1) || !string.IsNullOrEmpty(adr2) || !string.IsNullOrEmpty(city) || !string.IsNullOrEmpty(postalCode) || !string.IsNullOrEmpty(country)) {
					// Address3 is not captured by this form and is always stored as empty.
					cust.BillingAddress = Create.Address(cust.Addresses, adr1, adr2, string.Empty, city, postalCode, country, vatZone);
				}
				cust.ContactPerson = contactPerson;
				if(!string.IsNullOrEmpty(phone)) {
					Create.PhoneNumber(cust.PhoneNumbers, CoreResources.DefaultPhoneNumberName, phone);
				}
				if(!string.IsNullOrEmpty(cellPhone)) {
					Create.PhoneNumber(cust.PhoneNumbers, Resources.DefaultCellPhoneName, cellPhone);
				}
				if(!string.IsNullOrEmpty(telefax)) {
					Create.PhoneNumber(cust.PhoneNumbers, Resources.DefaultTelefaxName, telefax);
				}
				if(!string.IsNullOrEmpty(email)) {
					Create.EmailAddress(cust.EmailAddresses, CoreResources.DefaultEmailAddressName, email);
				}
				// Subscribers run inside the same transaction, so a failure in them also fails the
				// creation and the form is not cleared.
				if(created != null) created(cust);
				// The form is cleared only when every step before it succeeded.
				View.Clear();
			}, true);
		}

		/// <see cref="ControlControllerBase.OnVisibleChanged"/>
		public override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			// The next number is only peeked, so showing the form does not use it up; it is
			// refreshed each time the view becomes visible.
			if(View.Visible) View.SetCustomerNumber(Context.CompanyProfile.CustomerNumberSeries.PeekCustomerNumber());
		}

		/// <see cref="ControlControllerBase.OnLoadCompanyProfile"/>
		protected override void OnLoadCompanyProfile(CompanyProfile companyProfile) {
			base.OnLoadCompanyProfile(companyProfile);
			View.LoadVatZones(companyProfile.Country);
		}

		/// <summary>
		/// Sets the name of the customer.
		/// </summary>
		/// <param name="name">The name to set.</param>
		public void SetName(string name) {
			View.SetCustomerName(name);
		}

		/// <summary>
		/// Occurs when the user cancels creating a new customer.
		/// </summary>
		public event EventHandler Cancel {
			add { cancel = (EventHandler) Delegate.Combine(cancel, value); }
			remove { cancel = (EventHandler) Delegate.Remove(cancel, value); }
		}

		/// <summary>
		/// Called when the user cancels creating a new customer.
		/// </summary>
		public void OnCancel() {
			if(cancel != null) cancel(this, EventArgs.Empty);
		}
		#endregion Private/Internal Methods

		#region Delegates

		/// <summary>
		/// Called when a customer has been created.
		/// </summary>
		/// <param name="customer">The newly created customer.</param>
		public delegate void CustomerCreatedHandler(Customer customer);
		#endregion Delegates
	}
}
