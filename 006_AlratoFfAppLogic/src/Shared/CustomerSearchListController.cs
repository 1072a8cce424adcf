using System;
using System.Threading;
using DataObjects.NET;
using Alrato.Data;
using Alrato.Data.Entities;
using Alrato.Data.Services;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared {
	/// <summary>
	/// Controller for the <see cref="CustomerSearchListControl"/>.
	/// </summary>
	public class CustomerSearchListController : ControlControllerBase {
		#region Private/Internal fields

		/// <summary>
		/// Static, so one change batch notifies every live list; each instance unsubscribes through
		/// the Disposer so that disposed lists are not kept alive.
		/// </summary>
		private static EventHandler customerChanged;
		private readonly Timer delayedReloadTimer;
		private Customer selected;
		private string searchString;
		private string sorting = "{Name}";
		private bool needsReload;
		private QueryResult customerList;
		private SelectCustomerHandler customerDoubleClick;
		private SelectCustomerHandler customerActivate;
		private Action<string> requestUnknownCustomer;
		private EventHandler cancel;

		#endregion Private/Internal fields

		#region Private/Internal Constructors

		static CustomerSearchListController() {
			// Subscribed once per process, in the static constructor.
			EventService.AfterChanges += EventService_OnAfterChanges;
		}

		private static event EventHandler CustomerChanged {
			add { customerChanged = (EventHandler) Delegate.Combine(customerChanged, value); }
			remove { customerChanged = (EventHandler) Delegate.Remove(customerChanged, value); }
		}

		private static void EventService_OnAfterChanges(BatchEventsArgs e) {
			if(customerChanged == null) return;
			foreach(ChangeEventArgs args in e.Events) {
				// Fires at most once per batch, however many customer changes it holds.
				if(typeof(Customer).IsAssignableFrom(args.DataObjectType.SourceType)) {
					customerChanged(null, EventArgs.Empty);
					break;
				}
			}
		}
		#endregion Private/Internal Constructors

		#region Public/Protected Methods

		/// <summary>
		/// Creates a new instance of <see cref="CustomerSearchListController"/>.
		/// </summary>
		/// <param name="view">The view used for this controller.</param>
		public CustomerSearchListController(ICustomerSearchListView view) : base(view) {
			delayedReloadTimer = new Timer(DelayedReloadCallback);
			CustomerChanged += OnCustomerChanged;
			Disposer.Register(() => CustomerChanged -= OnCustomerChanged);
			Disposer.Register(() => delayedReloadTimer.Dispose());
		}
		#endregion Public/Protected Methods

		#region Private/Internal/Private/Internal Methods

		private void OnCustomerChanged(object sender, EventArgs e) {
			// A deleted customer is dropped so that it is never reselected.
			if(selected != null && selected.State == DataObjectState.Removed) {
				selected = null;
			}
			ReloadIfVisible(Refresh, ref needsReload);
		}
		#endregion Private/Internal/Private/Internal Methods

		#region Public Properties

		/// <summary>
		/// Gets the view used for this controller.
		/// </summary>
		new public ICustomerSearchListView View {
			get { return (ICustomerSearchListView) base.View; }
		}

		/// <summary>
		/// Gets the list of items currently in the list.
		/// </summary>
		public QueryResult CustomerList {
			get { return customerList; }
		}

		/// <see cref="MasterController.OnVisibleChanged"/>
		public override void OnVisibleChanged(EventArgs e) {
			if(View.Visible) {
				// Changes made while hidden only set needsReload; the reload happens when the view
				// becomes visible again.
				if(needsReload) Refresh();
				else UpdateSelection();
			}
			base.OnVisibleChanged(e);
		}

		private void UpdateSelection() {
			if(selected != null) View.SelectCustomer(selected);
			else View.SelectFirst();
			// The create option is offered only when the search found nothing and someone handles
			// the request.
			View.ShowCreateCustomer = requestUnknownCustomer != null && customerList != null && customerList.Count == 0;
		}

		/// <see cref="ControlControllerBase.OnFirstTimeVisible"/>
		public override void OnFirstTimeVisible() {
			base.OnFirstTimeVisible();
			Search(string.Empty, false);
		}

		/// <summary>
		/// Searches the list based on the specified criteria.
		/// </summary>
		/// <param name="text">The text to include in the search.</param>
		/// <param name="delayed">Whether or not to delay the side (note: ignored if not visible).</param>
		public void Search(string text, bool delayed) {
			// A repeated identical text does nothing, even if a delayed reload is pending.
			if(searchString == text) return;
			searchString = text;
			if(View.Visible && delayed) {
				// Each keystroke restarts the one-shot 500 ms timer, so the query runs 500 ms
				// after typing stops.
				delayedReloadTimer.Change(500, Timeout.Infinite);
				return;
			}
			ReloadIfVisible(Refresh, ref needsReload);
		}
		
		/// <summary>
		/// This runs on a thread-pool thread, not the UI thread.
		/// </summary>
		private void DelayedReloadCallback(object state) {
			ReloadIfVisible(Refresh, ref needsReload);
		}

		private void Refresh() {
			// Stops any pending delayed reload, since this refresh already covers it.
			delayedReloadTimer.Change(Timeout.Infinite, Timeout.Infinite);
			CompanyProfile cp = Context.CompanyProfile;
			View.SetSearchString(searchString);
			if(cp == null) customerList = null;
			else {
				string query = "Select Customer";
				if(!string.IsNullOrEmpty(searchString)) {
					query += " Where ({Name} " + DataContext.DataConnection.GetContainingSql(searchString);
					int searchNumb;
					// Numeric text also matches the customer number, e.g. "42" finds names
					// containing "42" or customer number 42.
					if(int.TryParse(searchString, out searchNumb)) query += " or {Number} = " + searchNumb;
					query += ")";
				}
				query += " Order By " + sorting;
				
				customerList = cp.Customers.CreateQuery(query).Execute();
			}
			View.LoadCustomerList(customerList);
			UpdateSelection();
			needsReload = false;
		}

		/// <summary>
		/// Called when the user double clicks a customer.
		/// </summary>
		/// <param name="customer">The customer that was double clicked on.</param>
		public void OnCustomerDoubleClick(Customer customer) {
			if(customerDoubleClick != null) customerDoubleClick(customer);
		}

		/// <summary>
		/// Occurs when the user double clicks on a customer.
		/// </summary>
		public event SelectCustomerHandler CustomerDoubleClick {
			add { customerDoubleClick = (SelectCustomerHandler) Delegate.Combine(customerDoubleClick, value); }
			remove { customerDoubleClick = (SelectCustomerHandler) Delegate.Remove(customerDoubleClick, value); }
		}

		/// <summary>
		/// Occurs when the user has pressed enter with a customer selected.
		/// </summary>
		public event SelectCustomerHandler CustomerActivate {
			add { customerActivate = (SelectCustomerHandler) Delegate.Combine(customerActivate, value); }
			remove { customerActivate = (SelectCustomerHandler) Delegate.Remove(customerActivate, value); }
		}

		/// <summary>
		/// Called when the user has pressed enter with a customer selected.
		/// </summary>
		/// <param name="customer">The activated customer.</param>
		public void OnCustomerActivate(Customer customer) {
			selected = customer;
			if(customerActivate != null) customerActivate(customer);
		}

		/// <summary>
		/// Selects the specified customer.
		/// </summary>
		/// <param name="customer">The customer to select.</param>
		public void SelectCustomer(Customer customer) {
			selected = customer;
			if(View.Visible) View.SelectCustomer(selected);
		}

		/// <summary>
		/// Focus the search text box.
		/// </summary>
		public void FocusSearch() {
			View.FocusSearch();
		}

		/// <summary>
		/// Occurs when an attempt to search for an unknown customer has been made.
		/// </summary>
		public event Action<string> RequestUnknownCustomer {
			add { requestUnknownCustomer = (Action<string>) Delegate.Combine(requestUnknownCustomer, value); }
			remove { requestUnknownCustomer = (Action<string>) Delegate.Remove(requestUnknownCustomer, value); }
		}

		/// <summary>
		/// Called when an attempt to search for an unknown customer has been made.
		/// </summary>
		/// <param name="text">The text part.</param>
		public void OnRequestUnknownCustomer(string text) {
			if(requestUnknownCustomer != null) requestUnknownCustomer(text);
		}

		/// <summary>
		/// Occurs when the user cancels the selection.
		/// </summary>
		public event EventHandler Cancel {
			add { cancel = (EventHandler) Delegate.Combine(cancel, value); }
			remove { cancel = (EventHandler) Delegate.Remove(cancel, value); }
		}
		
		/// <summary>
		/// Called when the user cancels the selection.
		/// </summary>
		/// <returns>Whether or not any event handlers were called.</returns>
		public bool OnCancel() {
			if(cancel != null) {
				cancel(this, EventArgs.Empty);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Changes the sorting of the list.
		/// </summary>
		/// <param name="sortKey">The new sort key.</param>
		/// <param name="descending">Whether or not to sort descending.</param>
		public void OnSortChange(string sortKey, bool descending) {
			// Example: sortKey "Name", descending gives "{Name} desc".
			var newSort = "{"+sortKey+"}" +(descending?" desc":string.Empty);
			if(newSort == sorting) return;
			sorting = newSort;
			// The selection is reset so that the first row of the new order is selected.
			selected = null;
			Refresh();
		}
		#endregion Public/Protected Properties

		#region Delegates

		/// <summary>
		/// Called when a customer has been selected.
		/// </summary>
		/// <param name="customer">The selected customer.</param>
		public delegate void SelectCustomerHandler(Customer customer);
		#endregion Delegates
	}
}
