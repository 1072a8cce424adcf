/*
 * Binds a voucher view to a query navigator that lists this controller's object type, sorted by
 * creation date. Navigator selection and SelectedObject are kept in step in both directions.
 * OnLoad must run before OnLoadCompanyProfile, because the company-profile condition it creates
 * empty is filled there. Loading a company profile then selects a default or last voucher.
 */
using System;

using static DataObjects.NET.Session;
using Alrato.Data;
using Alrato.Data.Query;
using Alrato.Data.Services;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic.Properties;

namespace Alrato.Ff.App.Logic.Documents
{
	public abstract class VoucherController : ObjectController
	{
		private IQueryNavigator navigator;
		private IQueryOQLCondition companyProfileCondition;

		protected VoucherController(IVoucherView view) : base(view)
		{
		}

		#region Properties
		public IVoucherView View
		{
			get { return (IVoucherView)base.View; }
		}

		public new Voucher SelectedObject
		{
			get { return (Voucher)base.SelectedObject; }
			set { base.SelectedObject = value; }
		}
		#endregion

		#region Protected
		protected virtual string GetInfoBarContent()
		{
			if (SelectedObject != null && SelectedObject.IsLocked)
			{
				return VoucherLockedInfoBarContent();
			}

			return null;
		}

		protected virtual string VoucherLockedInfoBarContent()
		{
			return SelectedObject + Resources.ObjectIsLocked;
		}

		protected IQueryNavigator Navigator
		{
			get {return this.navigator; }
		}

		#endregion


		protected override void OnLoadObject(DataObjects.NET.DataObject obj)
		{
			// The equality check stops a loop: setting the navigator raises SelectedObjectChanged,
			// whose handler sets SelectedObject again.
			if (Navigator.SelectedObject != obj)
			{
				Navigator.SelectedObject = obj;
			}
			View.SetEnabled(SelectedObject != null);
			View.SetDataBinding(SelectedObject);
			View.CustomerChooser.SetCustomer(SelectedObject == null ? null : SelectedObject.Customer);
			View.SetInfoBar(GetInfoBarContent());
			base.OnLoadObject(obj);
		}

		void Navigator_SelectedObjectChanged(object sender, QueryNavigatorEventArgs e)
		{
			SelectedObject = (Document) Navigator.SelectedObject;
		}
		public override void OnLoad(EventArgs e)
		{
			// The Disposer removes this subscription, so the event service keeps no handler after
			// disposal.
			EventService.AfterChanges += EventService_OnAfterChanges;
			Disposer.Register(delegate {EventService.AfterChanges -= EventService_OnAfterChanges;});
			View.SetEnabled(false);
			ExecTransactionally(delegate
			                    {

			                    	this.navigator = CreateNavigator();
			                    	// Starts as an empty placeholder and is set per company
			                    	// profile in OnLoadCompanyProfile.
			                    	companyProfileCondition = this.navigator.Query.AddCondition<IQueryOQLCondition>(string.Empty);
			                    	Navigator.SortByColumns(new SortedColumn("DateCreated"));
			                    	this.navigator.AutoRefresh = true;
			                    	this.navigator.AutoRunQuery = true;
			                    	this.navigator.SelectedObjectChanged += Navigator_SelectedObjectChanged;
			                    	View.SetNavigator(this.navigator);
			                    });

			View.CustomerChooser.CustomerSet += OnCustomerSet;
			base.OnLoad(e);
		}

		protected virtual QueryNavigator CreateNavigator()
		{
			return new QueryNavigator(Context.Session, ObjectType);
		}

		/// <summary>
		/// Called when [customer changed].
		/// </summary>
		/// <param name="customer">The customer.</param>
		protected virtual void OnCustomerSet(Customer customer)
		{
		}

		protected virtual Document GetDefaultDocument()
		{
			return null;
		}

		protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
		{
			base.OnLoadCompanyProfile(companyProfile);

			ExecTransactionally(delegate
			                    {
			                    	// For example, a profile with ID 7 gives "{CompanyProfile} =
			                    	// 7". If GetDefaultDocument returns null, the last object in
			                    	// the list is selected.
			                    	companyProfileCondition.OQL = "{CompanyProfile} = " + companyProfile.ID;
			                    	Navigator.SelectedObject = GetDefaultDocument();
			                    	if (Navigator.SelectedObject == null)
			                    	{
			                    		Navigator.SelectLastObject();
			                    	}
			                    });

		}
	}
}
