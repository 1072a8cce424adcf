using System;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller for a basic list-based view for the <see cref="PriceList"/> entity.
	/// </summary>
	public class PriceListListController : ControlControllerBase
	{
		#region Private fields

		private DataObject current;

		#endregion

		#region Static members

		/// <summary>
		/// Occurs when a <see cref="DataObject"/> of type <see cref="PriceList"/> has changed or a
		/// new one has been added.
		/// </summary>
		private static event EventHandler PriceListChanged;

		/// <summary>
		/// Initializes the <see cref="PriceListListController"/> class.
		/// </summary>
		static PriceListListController()
		{
			// The static constructor subscribes once per process, so every instance shares this
			// one subscription and only the instance handlers come and go.
			EventService.AfterChanges += EventService_OnAfterChanges;
		}

		/// <summary>
		/// Event handler that listens to changes and propagates to local static PriceListChanged
		/// event.
		/// </summary>
		/// <param name="e">An <see cref="BatchEventsArgs"/> describing
		/// the changes.</param>
		private static void EventService_OnAfterChanges(BatchEventsArgs e)
		{
			// Returns early when no controller instance is alive, so change batches are not
			// scanned for nobody.
			if (PriceListChanged == null)
				return;

			foreach (ChangeEventArgs change in e.Events)
			{
				if (change.DataObjectType.SourceType == typeof (PriceList))
				{
					// Raised at most once per batch, however many price lists the batch touched,
					// so views reload a single time.
					PriceListChanged(null, EventArgs.Empty);
					break;
				}
			}
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PriceListListController"/> class.
		/// </summary>
		/// <param name="view">The view to manage.</param>
		public PriceListListController(IPriceListListView view) : base(view)
		{
			// Each instance subscribes to the static event; the Disposer unsubscribes it,
			// otherwise the static event would keep a disposed controller and its view alive.
			PriceListChanged += OnPriceListChanged;
			Disposer.Register(() => PriceListChanged -= OnPriceListChanged);
		}

		/// <summary>
		/// Called every time the <see cref="PriceList"/> changes.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		private void OnPriceListChanged(object sender, EventArgs e)
		{
			View.LoadBasedOnList(Context.CompanyProfile.PriceLists);
			View.LoadPriceListList(Context.CompanyProfile.PriceLists);
			// Deleting is allowed only while more than one price list exists and one is selected,
			// so the company always keeps at least one price list.
			View.DeleteEnabled = Context.CompanyProfile.PriceLists.Count > 1 && current != null;
		}

		#region Properties

		/// <summary>
		/// Gets the <see cref="IPriceListListView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View"/></value>
		public new IPriceListListView View
		{
			get { return (IPriceListListView)base.View; }
		}

		#endregion

		#region Implementation of IControlController

		/// <summary>
		/// Loads the price lists of the specified company profile. 
		/// </summary>
		/// <param name="companyProfile">The CompanyProfile to load.</param>
		protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
		{
			base.OnLoadCompanyProfile(companyProfile);
			View.LoadBasedOnList(companyProfile.PriceLists);
			View.LoadPriceListList(companyProfile.PriceLists);
		}

		#endregion

		/// <summary>
		///  Creates a new Price List.
		/// </summary>
		/// <returns>The created <see cref="PriceList"/> object.</returns>
		public PriceList CreateNew()
		{
			// Created with an empty name, unlike the toolbar "New" action, which uses the
			// localized default name.
			return Create.PriceList(Context.CompanyProfile.PriceLists, string.Empty);
		}

		#region ViewEvent Response Methods

		/// <summary>
		/// Called when toolButton on the master form is clicked.
		/// </summary>
		/// <param name="key">A <see cref="string"/> representing key to determine what tool button is clicked</param>
		public void OnToolClick(string key)
		{
			// These locals start as null on every call, so the null checks below always create a
			// new operation.
			Session.TransactionalOperation mToolNewTrans = null;
			Session.TransactionalOperation mToolDeleteTrans = null;

			switch (key)
			{
				case "New":
					if (mToolNewTrans == null)
					{
						mToolNewTrans = new Session.TransactionalOperation(() =>
						{
							Create.PriceList(Context.CompanyProfile.PriceLists,
								Properties.Resources.NewPriceListName);
						});
					}

					ExecTransactionally(mToolNewTrans);
					break;
				case "Delete":
					if (current != null)
					{
						if (ObjectController.ConfirmRemoveObject(current, View))
						{
							if (mToolDeleteTrans == null)
							{
								mToolDeleteTrans = new Session.TransactionalOperation(() =>
								{
									// Removing inside the transaction raises AfterChanges, and the
									// list then reloads through OnPriceListChanged.
									Context.CompanyProfile.PriceLists.Remove(current);
								});
							}

							ExecTransactionally(mToolDeleteTrans);
							// Selection is cleared because the removed object must not be
							// referenced again by a later Delete.
							current = null;
							View.DeleteEnabled = false;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Called when user changes focus to another <see cref="PriceList"/> on the view.
		/// </summary>
		/// <param name="list">The <see cref="PriceList"/> that has been selected.</param>
		public void OnListActivated(PriceList list)
		{
			current = list;
			View.DeleteEnabled = Context.CompanyProfile.PriceLists.Count > 1 && current != null;
		}

		#endregion
	}
}
