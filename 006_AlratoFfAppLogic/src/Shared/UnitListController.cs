using System;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.Core.Entities;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller for a basic list-based view for the <see cref="Unit"/> entity.
	/// </summary>
	public class UnitListController : ControlControllerBase
	{
		#region Private fields

		private DataObject current;

		#endregion

		#region Static members

		/// <summary>
		/// Occurs when a <see cref="DataObject"/> of type <see cref="Unit"/> has changed or a
		/// new one has been added.
		/// </summary>
		private static event EventHandler UnitChanged;

		/// <summary>
		/// Initializes the <see cref="UnitListController"/> class.
		/// </summary>
		static UnitListController()
		{
			// A single process-wide subscription, shared by every instance.
			EventService.AfterChanges += EventService_OnAfterChanges;
		}

		/// <summary>
		/// Event handler that listens to changes and propagates to local static UnitChanged
		/// event.
		/// </summary>
		/// <param name="e">An <see cref="BatchEventsArgs"/> describing
		/// the changes.</param>
		private static void EventService_OnAfterChanges(BatchEventsArgs e)
		{
			if (UnitChanged == null)
				return;

			foreach (ChangeEventArgs change in e.Events)
			{
				if (change.DataObjectType.SourceType == typeof (Unit))
				{
					// Raised at most once per batch, however many units changed.
					UnitChanged(null, EventArgs.Empty);
					break;
				}
			}
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="UnitListController"/> class.
		/// </summary>
		/// <param name="view">The view to manage.</param>
		public UnitListController(IUnitListView view) : base(view)
		{
			// Delete starts disabled until a unit is selected.
			View.DeleteEnabled = false;
			UnitChanged += OnUnitChanged;
			// The static event would otherwise keep every disposed controller reachable.
			Disposer.Register(() => UnitChanged -= OnUnitChanged);
		}

		/// <summary>
		/// Called every time the <see cref="Unit"/> changes.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		private void OnUnitChanged(object sender, EventArgs e)
		{
			View.LoadUnitList(Context.CompanyProfile.Units);
		}

		#region Properties

		/// <summary>
		/// Gets the <see cref="IUnitListView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View"/></value>
		public new IUnitListView View
		{
			get { return (IUnitListView)base.View; }
		}

		#endregion

		#region Implementation of IControlController

		/// <summary>
		/// Loads the units of the specified company profile. 
		/// </summary>
		/// <param name="companyProfile">The CompanyProfile to load.</param>
		protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
		{
			base.OnLoadCompanyProfile(companyProfile);
			View.LoadUnitList(companyProfile.Units);
		}

		#endregion

		/// <summary>
		///  Creates a new unit.
		/// </summary>
		/// <returns>The created <see cref="Unit"/> object.</returns>
		public Unit CreateNew(string code)
		{
			return Create.Unit(Context.CompanyProfile.Units, code);
		}

		#region ViewEvent Response Methods

		/// <summary>
		/// Called when toolButton on the master form is clicked.
		/// </summary>
		/// <param name="key">A <see cref="string"/> representing key to determine what tool button is clicked</param>
		public void OnToolClick(string key)
		{
			// Starts as null on every call, so a new operation is always created; there is no
			// "New" key here, because units are added through CreateNew.
			Session.TransactionalOperation deleteTrans = null;

			switch (key)
			{
				case "Delete":
					if (current != null)
					{
						if (ObjectController.ConfirmRemoveObject(current, View))
						{
							if (deleteTrans == null)
							{
								deleteTrans = new Session.TransactionalOperation(() =>
								{
									// Removal raises AfterChanges, which reloads the list through
									// OnUnitChanged.
									Context.CompanyProfile.Units.Remove(current);
								});
							}

							ExecTransactionally(deleteTrans);
							current = null;
							View.DeleteEnabled = false;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Called when user changes focus to another <see cref="Unit"/> on the view.
		/// </summary>
		/// <param name="list">The <see cref="Unit"/> that has been selected.</param>
		public void OnListActivated(Unit list)
		{
			current = list;
			// Unlike price lists, the last unit may also be deleted.
			View.DeleteEnabled = current != null;
		}

		#endregion
	}
}
