/*
 * Hands out sequential numbers for customers, invoices and other documents from a persisted
 * counter. GetNextNumber asks PeekNumber for the first number no stored object of the given type
 * already uses, then moves the counter past it. AllowUsage checks the series' usage flags against
 * an entity type or a usage value.
 */
#region Using Directives

using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.ObjectModel;
using DataObjects.NET.Helpers;
using Alrato.Data.Entities;

#endregion

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Summary description for NumberSeries.
	/// </summary>
	public abstract class NumberSeries : OwnedEntity
	{
        #region Persistent Properties

        [Validator(typeof (DisallowLongerThan), 60)]
        [Length(60)]
        public abstract string Name { get; set; }
        
        public abstract int NextNumber { get; set; }
        
        public abstract NumberSeriesType Usage { get; set; }

        #endregion

        /// <summary>
        /// Consumes the number: PeekNumber may already have advanced NextNumber past taken values,
        /// and the increment here moves it one beyond the returned number.
        /// </summary>
        public virtual int GetNextNumber(DataObjects.NET.ObjectModel.Type type, string numberField)
        {
            int result = PeekNumber(type, numberField);

            NextNumber++;

            return result;
        }

        public virtual int PeekNumber(DataObjects.NET.ObjectModel.Type type, string numberField)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            
            if (String.IsNullOrEmpty(numberField))
                throw new ArgumentNullException("numberField");
                
            // PeekNumber is not read-only: each taken value increments NextNumber, so the
            // persisted counter advances. For example, with NextNumber 5 and 5 already in use,
            // NextNumber becomes 6 and 6 is returned.
            int nextNumber = NextNumber;

            // The CompanyProfile filter is added only when the owner is a CompanyProfile;
            // otherwise objects of every owner count as taken.
            DataObjects.NET.Query query = Session.CreateQuery("Select " + type.DbName + " Where {" + numberField + "} = @nextNumber" + (Owner is CompanyProfile ? " and {CompanyProfile} = " + Owner.ID : string.Empty));
            
            query.Parameters.Add("@nextNumber", nextNumber);
            
            while (query.ExecuteCount() > 0)
            {
                query.Parameters["@nextNumber"].Value = nextNumber = ++NextNumber;
            }

            return nextNumber;
        }

        /// <summary>
        /// The series takes the collection's owner as its own and is then added to that collection.
        /// </summary>
        protected virtual void OnCreate(DataObjectCollection<NumberSeries> collection, string name, NumberSeriesType usage, int nextNumber)
		{
            OnCreate(collection.Owner);
			Name = name;
			NextNumber = nextNumber;
            Usage = usage;
			collection.Add(this);
		}

        public virtual int GetNextCustomerNumber()
        {
            return GetNextNumber(Domain.Types[typeof (Customer)], "Number");
        }

        public virtual int PeekCustomerNumber()
        {
            return PeekNumber(Domain.Types[typeof(Customer)], "Number");
        }

        /// <summary>
        /// Maps the entity's type to its usage flag; any type not listed returns false.
        /// </summary>
        public virtual bool AllowUsage(EntityBase entityBase)
        {
            if (entityBase is Customer)
                return AllowUsage(NumberSeriesType.Customer);
            if (entityBase is Invoice)
                return AllowUsage(NumberSeriesType.Invoice);
            if (entityBase is CreditNote)
                return AllowUsage(NumberSeriesType.CreditNote);
            if (entityBase is SalesOrder)
                return AllowUsage(NumberSeriesType.SalesOrder);
            if (entityBase is Quote)
                return AllowUsage(NumberSeriesType.Quote);
            if (entityBase is Reminder)
                return AllowUsage(NumberSeriesType.Reminder);
            if (entityBase is DeliveryNote)
                return AllowUsage(NumberSeriesType.DeliveryNote);
            if (entityBase is Payment)
                return AllowUsage(NumberSeriesType.Payment);
            if (entityBase is Correction)
                return AllowUsage(NumberSeriesType.Correction);
            if (entityBase is CashDiscount)
                return AllowUsage(NumberSeriesType.CashDiscount);

            return false;
        }

        /// <summary>
        /// Every bit of type must be set in Usage. For example, Usage Invoice|CreditNote allows
        /// Invoice but not Invoice|Quote.
        /// </summary>
        public virtual bool AllowUsage(NumberSeriesType type)
        {
            return (Usage & type) == type;
        }
    }
}
