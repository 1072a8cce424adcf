using System;
using Alrato.Data.Query;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller for a basic list-based view for the <see cref="FsAccount"/> entity.
	/// </summary>
	public class UserAccountsController : ControlControllerBase
	{
		/// <summary>
		/// Stays null until OnLoad runs with a session, so SelectedFsAccount throws if used before
		/// that.
		/// </summary>
		private QueryNavigator qn;

		/// <summary>
		/// Initializes a new instance of the <see cref="UserAccountsController"/> class.
		/// </summary>
		/// <param name="view">The view to manage.</param>
		public UserAccountsController(IUserAccountsView view)
			: base(view)
		{
			Disposer.Register(InnerDispose);
		}

		#region Properties

		/// <summary>
		/// Gets the <see cref="IUserAccountsView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View"/></value>
		public new IUserAccountsView View
		{
			get { return (IUserAccountsView)base.View; }
		}

		/// <summary>
		/// Gets or sets the selected <see cref="FsAccount"/>.
		/// </summary>
		/// <value>The selected <see cref="FsAccount"/>.</value>
		public FsAccount SelectedFsAccount
		{
			get { return qn.SelectedObject as FsAccount; }
			set { qn.SelectedObject = value; }
		}

		#endregion

		private void InnerDispose()
		{
			// qn may never have been created when there was no session.
			if (qn != null)
				qn.Dispose();
		}

		/// <summary>
		/// Handles initialization of logic in the <see cref="SimpleController.View"/> when it is opened in the form.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		public override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Session != null)
			{
				qn = new QueryNavigator(Session, typeof(FsAccount));
				// Accounts are listed by e-mail in ascending order, and the list re-runs and
				// refreshes automatically.
				qn.SortByColumns(new SortedColumn("Email", SortDirection.Ascending));
				qn.AutoRunQuery = true;
				qn.AutoRefresh = true;
				qn.SelectedObjectChanged += qn_SelectedObjectChanged;
				// The navigator is fully configured before the view receives it.
				View.SetQueryNavigator(qn);
			}
		}

		#region Nested Types

		private event EventHandler selectedFbsiAccountChanged;

		/// <summary>
		/// Occurs when new the <see cref="FsAccount"/> get selected.
		/// </summary>
		public event EventHandler SelectedFbsiAccountChanged
		{
			add { selectedFbsiAccountChanged += value; }
			remove { selectedFbsiAccountChanged -= value; }
		}
		#endregion

		private void qn_SelectedObjectChanged(object sender, QueryNavigatorEventArgs e)
		{
			if (selectedFbsiAccountChanged != null)
				selectedFbsiAccountChanged(this, new EventArgs());
		}
	}
}
