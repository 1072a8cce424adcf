using System;
using DataObjects.NET;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared {
	/// <summary>
	/// Controller for the <see cref="CustomerChooserControl"/>.
	/// </summary>
	/// <seealso cref="CreateQuotationController"/>
	/// <seealso cref="CreateOrderController"/>
	public class CustomerChooserController : ControlControllerBase {
		#region Private/Internal fields

		private Customer currentCustomer;
		private SetCustomerHandler customerSetHandler;

		#endregion Private/Internal fields

		#region Public/Protected Methods

		/// <summary>
		/// Creates a new instance of <see cref="CustomerChooserController"/>.
		/// </summary>
		/// <param name="view">The view used for the <see cref="CustomerChooserController"/>.</param>
		public CustomerChooserController(ICustomerChooserView view) : base(view) { }

		#endregion Public/Protected Methods

		#region Public Properties

		/// <summary>
		/// Gets the view used by this controller.
		/// </summary>
		public ICustomerChooserView View {
			get { return (ICustomerChooserView) base.View; }
		}
		#endregion Public Properties

		#region Public/Private/Internal Methods
		/// <summary>
		/// Shows the view used to create a new customer.
		/// </summary>
		public void AddCustomer() {
			View.ShowCreateCustomer();
		}

		/// <see cref="MasterController.OnLoad(EventArgs)"/>
		public override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Searching for an unknown name opens the create form with that name filled in.
			View.SearchList.RequestUnknownCustomer += searchList_OnRequestUnknownCustomer;
			View.SearchList.Context = Context;
			View.SearchList.CustomerDoubleClick += SetCustomer;
			// A newly created customer is selected just like one double-clicked in the list.
			View.CreateCustomer.CustomerCreated += SetCustomer;
			View.CreateCustomer.Cancel += onCancel;
			View.SearchList.Cancel += onCancel;
		}

		private void onCancel(object sender, EventArgs e) {
			View.EndEdit();
		}

		private void searchList_OnRequestUnknownCustomer(string name) {
			View.CreateCustomer.SetName(name);
			View.ShowCreateCustomer();
		}

		/// <summary>
		/// Shows the user interface used to select an existing customer.
		/// </summary>
		public void SelectCustomer() {
			// An empty search lists every customer.
			View.SearchList.Search(string.Empty, false);
			View.ShowSearchList();
		}

		/// <summary>
		/// Gets the selected customer.
		/// </summary>
		public Customer SelectedCustomer {
			get { return currentCustomer; }
		}

		/// <summary>
		/// Sets the specified customer.
		/// </summary>
		/// <param name="customer">The customer to use.</param>
		public void SetCustomer(Customer customer) {
			// All steps run in one transaction, and the view ends editing only after the
			// CustomerSet subscribers have run.
			ExecTransactionally(() => {
				currentCustomer = customer;
				View.LoadCustomer(customer);
				View.SearchList.SelectCustomer(customer);
				if(customerSetHandler != null) customerSetHandler(customer);
				View.EndEdit();
			});
		}

		/// <summary>
		/// Occurs when there is a new selected customer.
		/// </summary>
		public event SetCustomerHandler CustomerSet {
			add { customerSetHandler = (SetCustomerHandler) Delegate.Combine(customerSetHandler, value); }
			remove { customerSetHandler = (SetCustomerHandler) Delegate.Remove(customerSetHandler, value); }
		}
		#endregion Public/Private/Internal Methods

		#region Nested Types

		/// <summary>
		/// Called when a new customer has been selected.
		/// </summary>
		/// <param name="customer">The new customer.</param>
		public delegate void SetCustomerHandler(Customer customer);
		#endregion Nested Types
	}
}
