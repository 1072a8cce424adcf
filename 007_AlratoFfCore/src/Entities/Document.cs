#region Using Directives
using System;
using System.Collections.Generic;
using Alrato.Data;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core;
using DataObjects.NET;
using DataObjects.NET.ObjectModel;
using DataObjects.NET.Attributes;
using Alrato.Common;
#endregion

namespace Alrato.Ff.Core.Entities
{
    /// <summary>
    /// Base class for all business documents such as <see cref="Quote"/>, <see cref="Invoice"/> etc.
    /// </summary>
	[Abstract]
	public abstract class Document : Voucher
	{
		/// <summary>
		/// Set on copies whose source had a customer reference, so that assigning a new customer
		/// clears the copied reference. Editing the reference directly clears this flag again.
		/// </summary>
		private bool	_clearCustomerRefOnCustomerChange;

		#region DataMembers ......................................................


		/// <summary>
		/// Gets the previous <see cref="Document"/>s from which this instance is derevied.
		/// </summary>
		/// <value>The source.</value>
		[ItemType(typeof(Document))]
		public abstract DataObjectCollection<Document> Sources { get; }

		/// <summary>
		/// Gets all the related <see cref="Document"/>s that comes after this instance.
		/// </summary>
		/// <value>The related documents.</value>
		[PairTo(typeof(Document), "Sources")]
		public abstract DataObjectCollection<Document> RelatedDocuments { get; }

		/// <summary>
		/// Gets or sets the language of this instance, used for printing purposes, as a <see cref="Entities.Language"/> type.
		/// </summary>
		/// <value>The language.</value>
		public abstract Language Language { get; set; }

		/// <summary>
		/// Gets or sets the message 1 of this instance, used for printing purposes.
		/// </summary>
		/// <value>The message 1.</value>
		[SqlType(SqlType.Text)]
		public abstract string Message1 { get; set; }

		/// <summary>
		/// Gets or sets the message 2 of this instance, used for printing purposes.
		/// </summary>
		/// <value>The message 2.</value>
		[SqlType(SqlType.Text)]
		public abstract string Message2 { get; set; }

		/// <summary>
		/// Gets or sets the customer reference of this instance.
		/// </summary>
		/// <value>The customer reference.</value>
		[Length(70)]
		public abstract string CustomerReference { get; set; }
		
		/// <summary>
		/// Gets or sets the date where this <see cref="Document"/>'s status started to be higher than <see cref="DocumentStatus.Draft"/>.
		/// </summary>
		/// <value>The date locked.</value>
		public abstract DateTime? DateLocked { get; set; }

		/// <summary>
		/// Gets or sets the <see cref="Address"/> to which this document applies to.
		/// </summary>
		/// <value>The <see cref="Address"/> value.</value>
		[BlockDeletion]
		public abstract Address Address { get; set; }

		/// <summary>
		/// Gets the <see cref="DocumentStatus"/>.
		/// </summary>
		/// <value>The state.</value>
		/// <seealso cref="SetStatus">SetStatus method</seealso>
		public abstract DocumentStatus Status { get; }

		/// <summary>
		/// Gets or sets the <see cref="Entities.DocumentLayout"/> describing how the document should get printed.
		/// </summary>
		/// <value>The document layout.</value>
		[BlockDeletion]
		[Nullable(false)]
		public abstract DocumentLayout DocumentLayout { get; set; }

		/// <summary>
		/// Gets the default document layout that is used giving this document's <see cref="Customer">customer</see>.
		/// </summary>
		/// <param name="customer">The customer.</param>
		/// <returns>The document layout.</returns>
		public abstract DocumentLayout GetDefaultDocumentLayout(Customer customer);

		/// <summary>
		/// Gets the default email template that is used giving this document's <see cref="Customer">customer</see>.
		/// </summary>
		/// <param name="customer">The customer.</param>
		/// <returns>The document layout.</returns>
		public abstract EmailTemplate GetDefaultEmailTemplate(Customer customer);

		#endregion

		#region Properties .......................................................

		/// <summary>
		/// Gets a value indicating whether this instance is locked.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is locked; otherwise, <c>false</c>.
		/// </value>
		[NotPersistent]
		public override bool IsLocked
		{
			get { return Status != DocumentStatus.Draft; }
		}


		#endregion

		#region Methods ..........................................................

		/// <summary>
		/// Gets a value indicating whether the field (property) of the implementor is locked regarding any modification.
		/// </summary>
		/// <param name="name">The name of the field in question.</param>
		/// <returns><c>true</c> if the field cannot be modified; otherwise, <c>false</c>.</returns>
		protected override bool IsFieldLocked(string name)
		{
			// Status and DateLocked must stay writable on locked documents, otherwise a sent document could never
			// be returned to draft or cancelled.
			return base.IsFieldLocked(name) && name != "Status" && name != "DateLocked";
		}


		/// <summary>
		/// Called when the customer has been changed.
		/// </summary>
		/// <param name="newCustomer">The new customer.</param>
		protected override void OnChangeCustomer(Customer newCustomer)
		{
			// Still the old customer here, because this runs before the base assignment.
			Customer oldCustomer = this.Customer;
			// A new address snapshot is taken only when the current address does not belong to the
			// new customer. A customer without a billing address leaves Address null.
			if (Address == null || Address.Owner != newCustomer)
				Address = (newCustomer == null || newCustomer.BillingAddress == null) ? null : newCustomer.BillingAddress.GetSnapshot();

			// Each field is replaced only if it still holds the old customer's default, so values
			// the user entered by hand are kept.
			if (GetDefaultLanguage(oldCustomer) == Language)
				Language = GetDefaultLanguage(newCustomer);

			if (GetDefaultMessage1(oldCustomer) == Message1)
				Message1 = GetDefaultMessage1(newCustomer) ?? string.Empty;

			if (GetDefaultMessage2(oldCustomer) == Message2)
			  Message2 = GetDefaultMessage2(newCustomer) ?? string.Empty;

			if (GetDefaultDocumentLayout(oldCustomer) == DocumentLayout)
				DocumentLayout = GetDefaultDocumentLayout(newCustomer);

			if (_clearCustomerRefOnCustomerChange)
				CustomerReference = string.Empty;
		}

		/// <summary>
		/// Gets the default language prefilled for new documents.
		/// </summary>
		/// <param name="customer">The customer.</param>
		/// <returns>The default Language.</returns>
		protected virtual Language GetDefaultLanguage(Customer customer)
		{
			return ResolveDocumentSetting(customer, delegate(DocumentOptions o) { return o.Language; });
		}

		/// <summary>
		/// Gets the default Message1 prefilled for new documents.
		/// </summary>
		/// <param name="customer">The customer.</param>
		/// <returns>The default message 1.</returns>
		protected virtual string GetDefaultMessage1(Customer customer)
		{
			return string.Empty;
		}

		/// <summary>
		/// Gets the default Message2 prefilled for new documents.
		/// </summary>
		/// <param name="customer">The customer.</param>
		/// <returns>The default message 2.</returns>
		protected virtual string GetDefaultMessage2(Customer customer)
		{
			return string.Empty;
		}



		/// <summary>
		/// Sets the <see cref="Status"/> of the <see cref="Document"/> and called <see cref="OnSetStatus"/> and <see cref="OnStatusChanged"/>.
		/// </summary>
		/// <param name="status">The <see cref="DocumentStatus"/> new status.</param>
		public virtual void SetStatus(DocumentStatus status)
		{
			DocumentStatus currentStatus = Status;
			if (status == currentStatus)
				return;

			// Only drafts may exist without a customer.
			if (status > DocumentStatus.Draft && Customer == null)
				throw new CustomerIsNotSetException();

            // Once a reminder refers to an account entry, it cannot go back to draft.
            if (this is IAccountEntry && status <= DocumentStatus.Draft && ((IAccountEntry)this).LastReminder != null)
                throw new ObjectIsLockedException(this);

			// Runs before the status is stored, so an exception in OnSetStatus leaves the status
			// unchanged.
			OnSetStatus(status, currentStatus);

            SetProtectedProperty("Status", status);

            if (this is IAccountEntry)
            {
				IAccountEntry accountEntry = (IAccountEntry)this;
                AccountEntryStatus accountStatus = accountEntry.AccountStatus;
                // Leaving draft opens the account entry. Returning to draft or cancelling mirrors
                // that state in the account status.
                if (status > DocumentStatus.Draft && accountStatus <= AccountEntryStatus.Draft)
                    SetProtectedProperty("AccountStatus", AccountEntryStatus.Open);
                else if (status == DocumentStatus.Draft && accountStatus != AccountEntryStatus.Draft)
                    SetProtectedProperty("AccountStatus", AccountEntryStatus.Draft);
                else if (status == DocumentStatus.Cancelled && accountStatus != AccountEntryStatus.Cancelled)
                    SetProtectedProperty("AccountStatus", AccountEntryStatus.Cancelled);
            }

			OnStatusChanged(status, currentStatus);
		}

		/// <summary>
		/// Called when the status is about to be set, directly before a protected assignment happens.
		/// </summary>
		/// <param name="newStatus">The new status.</param>
		/// <param name="oldStatus">The old status.</param>
		protected virtual void OnSetStatus(DocumentStatus newStatus, DocumentStatus oldStatus)
		{
			if (newStatus != DocumentStatus.Draft)
			{
				// Set on every non-draft change, including a change from Sent to Cancelled, so the
				// lock date moves to the latest change.
				DateLocked = DateTime.Now;
			}

			if(this is ITurnoverDocument)
			{
				if(oldStatus == DocumentStatus.Cancelled || oldStatus == DocumentStatus.Sent)
				{
					if(newStatus == DocumentStatus.Draft)
					{
						// A sent or cancelled turnover document can return to draft only on the
						// same calendar day it was locked.
						if(DateLocked != null && DateLocked.Value.Date != DateTime.Now.Date)
							throw new ObjectIsLockedException(this, true);
					}
				}
			}
		}

		/// <summary>
		/// Called when the status has been changed, directly after assignment has happened.
		/// </summary>
		/// <param name="newStatus">The new status.</param>
		/// <param name="oldStatus">The old status.</param>
		protected virtual void OnStatusChanged(DocumentStatus newStatus, DocumentStatus oldStatus)
		{
			if (newStatus == DocumentStatus.Draft)
				DateLocked = null;
		}

		/// <summary>
		/// Raises the <see cref="EntityBase.Create">DO.NET Create event</see>.
		/// </summary>
        protected override void OnCreate(CompanyProfile companyProfile, NumberSeries numberSeries)
		{
			// The base create must run first, because the defaults below rely on CompanyProfile
			// being set. Customer is usually still null here, so the company settings apply.
			base.OnCreate(companyProfile, numberSeries);

            Language = GetDefaultLanguage(Customer);
            Message1 = GetDefaultMessage1(Customer) ?? string.Empty;
			Message2 = GetDefaultMessage2(Customer) ?? string.Empty;
			DocumentLayout = GetDefaultDocumentLayout(Customer);  
		}

		/// <summary>
		/// Raises the <see cref="DataObjects.NET.DataObject.SetProperty"/> method.
		/// </summary>
		/// <param name="name">The name of the property to set.</param>
		/// <param name="culture">The culture of the property.</param>
		/// <param name="value">The value to be assigned to the property.</param>
		protected override void OnSetProperty(string name, Culture culture, object value)
		{
			// Only address snapshots are accepted, so later edits to a customer's address do not
			// change issued documents.
			if (name == "Address" && value != null && !((Address)value).IsSnapshot)
				throw new InvalidOperationException("The address is not a snapshot");

			base.OnSetProperty(name, culture, value);
		}

		/// <summary>
		/// Raises the <see cref="DataObjectChange.PropertyChanged"/> method.
		/// </summary>
		/// <param name="name">The name of the property that was changed.</param>
		/// <param name="culture">The culture of the changed property (can be <see langword="null"/>).</param>
		/// <param name="value">The new value of the changed property.</param>
		protected override void OnPropertyChanged(string name, Culture culture, object value)
		{
			if (name == "CustomerReference")
				_clearCustomerRefOnCustomerChange = false;

			base.OnPropertyChanged(name, culture, value);
		}
		
		/// <summary>
		/// Gets all this documents related <see cref="Document">documents</see>.
		/// </summary>
		/// <returns>The collection of related <see cref="Document">documents</see>.</returns>
		public virtual List<Document> GetAllRelatedDocuments()
		{
			List<Document> all = new List<Document>();
			// A breadth-first walk over sources and related documents in both directions. The all
			// and pending checks stop cycles, and this document itself is excluded from the
			// result.
			Queue<Document> pending = new Queue<Document>(Utils.EnumerateEnumerators<Document>(Sources, RelatedDocuments));
		    while (pending.Count > 0)
		    {
                Document item = pending.Dequeue();
		        all.Add(item);
                foreach (Document document in item.Sources)
                    if(!all.Contains(document) && !pending.Contains(document) && document != this)
                        pending.Enqueue(document);
                foreach (Document document in item.RelatedDocuments)
                    if (!all.Contains(document) && !pending.Contains(document) && document != this)
                        pending.Enqueue(document);
            }

		    return all;
		}

        /// <summary>
		/// Determines whether this instance has <see cref="Sources"/> or <see cref="RelatedDocuments"/>.
		/// </summary>
		/// <returns><c>true</c> if this instance has <see cref="Sources"/> or <see cref="RelatedDocuments"/>; otherwise, <c>false</c>.</returns>
		public virtual bool HasRelatedDocuments()
		{
			return Sources.Count > 0 || RelatedDocuments.Count > 0;
		}

		/// <summary>
		/// Creates the a new copy of the this document.
		/// </summary>
		/// <param name="keepRelation">if set to <c>true</c> a relation will be added between this document and the document created.</param>
		/// <returns>A copy of this document.</returns>
		/// <remarks>
		/// Copying a document means that a new document will be created and most of its fields will be copied from this instance.
		/// Fields such as <see cref="EntityBase.ID">ID</see>, <see cref="EntityBase.PageID">page ID</see>, <see cref="Address">address</see>,
		/// <see cref="NumberSeries">number series</see> and <see cref="Message1">messages</see> are not copied to the newly created document.
		/// <para>Fields such as <see cref="Sources"/> and <see cref="RelatedDocuments"/> can be copied when <paramref name="keepRelation"/> is set to <c>true</c>.
		/// However when <paramref name="keepRelation"/> is <c>true</c> this document will be a <c>Source</c> of the newly created document there-by added to its <see cref="Sources"/> collection.
		/// </para>
		/// </remarks>
        public virtual Document Copy(NumberSeries numberSeries, bool keepRelation)
		{
            Document result = CreateEmptyCopy(numberSeries, Type.SourceType, keepRelation);
			CopyContent(result);
			result.Message1 = Message1;
			result.Message2 = Message2;
			// Flags the copy so that its reference is cleared when a different customer is
			// assigned.
			if (!string.IsNullOrEmpty(CustomerReference))
				result._clearCustomerRefOnCustomerChange = true;
			return result;
		}

    	protected virtual void CopyFields(Document targetDocument)
		{
			if(targetDocument == null)
				throw new ArgumentNullException("targetDocument");

			foreach (Field field in Type.Fields)
			{
				if (targetDocument.Type.Fields[field.Name] != null)
				{
					if (CopyField(field))
					{
						// The layout is copied only between documents of the same type, because
						// layouts are type specific.
						if (!(field.Name == "DocumentLayout" && Type != targetDocument.Type))
							targetDocument.SetProperty(field.Name, GetProperty(field.Name));
					}
				}
			}
		}

		[Transactional(TransactionMode.Off)]
		protected virtual bool CopyField(Field f)
		{
			// Skips base entity fields, paired collections, read-only properties, the status,
			// every field whose name contains "Date", and the sources and messages, which are
			// handled separately.
			return	!Domain.Types[typeof(EntityBase)].Fields.Contains(f) &&
					Type.GetPairTo(f) == null &&
					f.PropertyInfo.CanWrite &&
					f.Name != "Status" && !f.Name.Contains("Date") &&
					f.Name != "Sources" && f.Name != "Message1" && f.Name != "Message2";
		}

		/// <summary>
		/// Called when the content need to be copied from this <see cref="Document"/> to the given one.
		/// </summary>
		/// <param name="targetDocument">The target document.</param>
		protected virtual void CopyContent(Document targetDocument)
		{
			CopyFields(targetDocument);
		}

        /// <summary>
        /// Creates an empty copy of this instance and sets it related to this instance.
        /// </summary>
        /// <param name="numberSeries">The <see cref="NumberSeries"/> is being used to create copy.</param>
        /// <param name="type">The <see cref="Type"/> is being used to create copy.</param>
        /// <returns>an empty copy of this instance.</returns>
        protected virtual Document CreateEmptyCopy(NumberSeries numberSeries, System.Type type)
        {
            return CreateEmptyCopy(numberSeries, type, true);
        }

		/// <summary>
		/// Creates an empty copy of this instance and sets it related to this instance on specifed by <paramref name="keepRelation"/> value.
		/// </summary>
		/// <param name="keepRelation">Specified value.</param>
		/// <returns>an empty copy of this instance.</returns>
		protected virtual Document CreateEmptyCopy(NumberSeries numberSeries, System.Type type, bool keepRelation)
		{
			// The type must have a constructor that takes a CompanyProfile and NumberSeries, or
			// creation fails.
			Document result = (Document)Session.CreateObject(type, CompanyProfile, numberSeries);
			if (keepRelation)
			{
                // Every document already in the chain is notified, because adding a source changes
                // the relations they show.
                foreach (Document document in GetAllRelatedDocuments())
                    Session.GetService<Alrato.Data.Services.EventService>().ChangedEvent(document);

				result.Sources.Add(this);
			}
        
			return result;
		}

		#endregion
	}
}
