using System;
using System.Collections.Generic;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller that manages logic in the form that allow to select the <see cref="Document"/>.
	/// </summary>
	public class SelectDocumentController : ControlControllerBase
	{
		private Type typeFilter;
		private DocumentStatus? statusFilter;
		private Customer customerFilter;

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectDocumentController"/> class.
		/// </summary>
		/// <param name="view">An object running the <see cref="ISelectDocumentView"/> on whose behalf the controller is operating.</param>
		public SelectDocumentController(ISelectDocumentView view) : base(view)
		{
		}

		/// <summary>
		/// Gets the <see cref="ISelectDocumentView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View" /></value>
		public new ISelectDocumentView View
		{
			get { return (ISelectDocumentView) base.View; }
		}

		#region Nested Types

		private event EventHandler<EventArgs<Document>> documentSelected;

		/// <summary>
		/// Occurs when the <see cref="Document"/> has been selected.
		/// </summary>
		public event EventHandler<EventArgs<Document>> DocumentSelected
		{
			add { documentSelected += value; }
			remove { documentSelected -= value; }
		}

		private event EventHandler<EventArgs<List<Document>>> documentsLoaded;

		/// <summary>
		/// Occurs when the fliter has been applied and resulting documents have been loaded.
		/// </summary>
		public event EventHandler<EventArgs<List<Document>>> DocumentsLoaded
		{
			add { documentsLoaded += value; }
			remove { documentsLoaded -= value; }
		}
		#endregion

		/// <summary>
		/// Sets the <see cref="Document.GetType()"/> filter for a document selection.
		/// </summary>
		/// <typeparam name="T">The type of a <see cref="Document"/>.</typeparam>
		public void SetTypeFilter<T>()
		{
			typeFilter = typeof(T);
		}

		/// <summary>
		///  Sets the status filter for a document selection.
		/// </summary>
		/// <param name="documentStatus">The <see cref="DocumentStatus"/> of the <see cref="Document"/> to select.</param>
		public void SetStatusFilter(DocumentStatus? documentStatus)
		{
			statusFilter = documentStatus;
		}

		/// <summary>
		/// Sets the customer filter for a document selection.
		/// </summary>
		/// <param name="customer">The <see cref="Customer"/> that has to be assigned to the <see cref="Document"/>.</param>
		public void SetCustomerFilter(Customer customer)
		{
			customerFilter = customer;
		}

		/// <summary>
		/// Applies filters after the view is loaded.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		/// <seealso cref="SelectDocumentController.SetTypeFilter{T}"/>
		/// <seealso cref="SelectDocumentController.SetStatusFilter(System.Nullable{Entities.DocumentStatus})"/>
		/// <seealso cref="SelectDocumentController.SetCustomerFilter"/>
		public override void OnVisibleChanged(EventArgs e)
		{
			// The filter values are numbers taken from IDs and the enum, so the query text holds
			// no user input. A null type filter selects every Document; for example, status 2 and
			// customer 7 add " And {Status} = 2 And {Customer} = 7".
			string queryString = "Select " +
				(typeFilter == null ? "Document" : typeFilter.Name) +
				" Where {CompanyProfile} = " + Context.CompanyProfile.ID +
				(!statusFilter.HasValue ? string.Empty : " And {Status} = " + (int)statusFilter.Value) +
				(customerFilter == null ? string.Empty : " And {Customer} = " + customerFilter.ID) +
				" Order by {ID} desc";

			var rs = Session.CreateQuery(queryString).Execute();
			List<Document> documents = new List<Document>(Alrato.Data.Utils.CastEnumerable<Document>(rs));
			if (documentsLoaded != null)
			{
				// Subscribers get the same list instance that the view then loads, so changes they
				// make to it show in the view.
				documentsLoaded(this, new EventArgs<List<Document>>(documents));
			}
			View.LoadDocuments(documents);
			// The base handler runs last, once the documents have been loaded.
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// Called when user presses on "OK" button.
		/// </summary>
		public void OnOk()
		{
			if (documentSelected != null)
			{
				// Raised only when someone subscribed; the form closes in either case.
				documentSelected(this, new EventArgs<Document>((Document)Session[View.SelectedDocumentId]));
			}
			CloseForm();
		}

		/// <summary>
		/// Called when user presses on "Cancel" button.
		/// </summary>
		public void OnCancel()
		{
			CloseForm();
		}
	}
}
