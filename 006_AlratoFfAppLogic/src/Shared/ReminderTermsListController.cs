using Alrato.Data;
using Alrato.Ff.Core.Entities;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller for a basic list-based view for the <see cref="ReminderTerms"/> entity.
	/// </summary>
	public class ReminderTermsListController : ControlControllerBase
	{
		#region Private fields

		private ReminderTerms current;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ReminderTermsListController"/> class.
		/// </summary>
		/// <param name="view">The view to manage.</param>
		public ReminderTermsListController(IReminderTermsListView view) : base(view)
		{
		}

		#region Properties

		/// <summary>
		/// Gets the <see cref="IReminderTermsListView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View"/></value>
		public new IReminderTermsListView View
		{
			get { return (IReminderTermsListView)base.View; }
		}

		#endregion

		#region Implementation of IControlController

		/// <summary>
		/// Loads the reminder terms of the specified company profile. 
		/// </summary>
		/// <param name="companyProfile">The CompanyProfile to load.</param>
		protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
		{
			base.OnLoadCompanyProfile(companyProfile);
			// Only the initial load happens here; unlike the price list and unit controllers, this
			// one reloads the list after its own New and Delete actions rather than on data
			// changes.
			View.LoadList(companyProfile.ReminderTerms);
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Represents the method that will handle selecting the <see cref="ReminderTerms"/>.
		/// </summary>
		/// <param name="reminderTerms">The <see cref="ReminderTerms"/> that was selected.</param>
		public delegate void SelectReminderTermsHandler(ReminderTerms reminderTerms);

		private event SelectReminderTermsHandler reminderTermsDoubleClick;

		/// <summary>
		/// Occurs when the currtenly shown <see cref="ReminderTerms"/> has got focus and user has double-clicked.
		/// </summary>
		public event SelectReminderTermsHandler ReminderTermsDoubleClick
		{
			add { reminderTermsDoubleClick += value; }
			remove { reminderTermsDoubleClick -= value; }
		}

		private event SelectReminderTermsHandler reminderTermsActivate;

		/// <summary>
		/// Occurs when the currently shown <see cref="ReminderTerms"/> has got focus.
		/// </summary>
		public event SelectReminderTermsHandler ReminderTermsActivate
		{
			add { reminderTermsActivate += value; }
			remove { reminderTermsActivate -= value; }
		}

		#endregion

		#region ViewEvent Response Methods

		/// <summary>
		/// Called when user double-clicks on a <see cref="Alrato.Ff.Core.Entities.ReminderTerms"/> on the view.
		/// </summary>
		/// <param name="reminderTerms">The <see cref="Alrato.Ff.Core.Entities.ReminderTerms"/> that has been double-clicked.</param>
		public void OnDoubleClick(ReminderTerms reminderTerms)
		{
			if (reminderTermsDoubleClick != null)
				reminderTermsDoubleClick(reminderTerms);
		}

		/// <summary>
		/// Called when user changes focus to another <see cref="ReminderTerms"/> on the view.
		/// </summary>
		/// <param name="reminderTerms">The <see cref="ReminderTerms"/> that has been selected.</param>
		public void OnActivate(ReminderTerms reminderTerms)
		{
			current = reminderTerms;
			// Delete is enabled for any selection, with no minimum count of reminder terms.
			View.SetAllowDelete(current != null);
			if (reminderTermsActivate != null)
				reminderTermsActivate(reminderTerms);
		}

		/// <summary>
		/// Called when toolButton on the master form is clicked.
		/// </summary>
		/// <param name="key">A <see cref="string"/> representing key to determine what tool button is clicked</param>
		public void OnToolClick(string key)
		{
			Session.TransactionalOperation newTrans = null;
			Session.TransactionalOperation deleteTrans = null;

			switch (key)
			{
				case "New":
					if (newTrans == null)
					{
						newTrans = new Session.TransactionalOperation(() =>
						{
							ReminderTerms mRT = Create.ReminderTerms(Context.CompanyProfile.ReminderTerms,
								Properties.Resources.NewReminderTermsName);
							// The list is reloaded before selecting, so that the new item is
							// present in the view when it is selected.
							View.LoadList(Context.CompanyProfile.ReminderTerms);
							View.SelectReminderTerms(mRT);
						});
					}

					ExecTransactionally(newTrans);
					break;
				case "Delete":
					if (deleteTrans == null)
					{
						deleteTrans = new Session.TransactionalOperation(() =>
						{
							// Runs whether or not a selection exists, and asks for no
							// confirmation.
							Context.CompanyProfile.ReminderTerms.Remove(current);
							View.LoadList(Context.CompanyProfile.ReminderTerms);
						});
					}

					ExecTransactionally(deleteTrans);
					break;
			}
		}

		#endregion
	}
}
