/*
 * Declares two contracts for persistent entries. IBasedOnSupport exposes another object of the
 * same interface through BasedOn. IAccountEntry describes an entry tied to a company profile and a
 * customer, with a status, creation and entry dates, an amount, a number and reminders. Entries
 * link to one another through ClosingEntry and ClosedEntries, which are set through
 * SetClosingItem. Members marked NotPersistent, such as Name, VoucherType and LastReminder, are
 * not stored as fields.
 */
using System;
using Alrato.Data.Entities;
using Alrato.Ff.Core;
using DataObjects.NET.Attributes;
using DataObjects.NET;

namespace Alrato.Ff.Core.Entities
{
    public interface IBasedOnSupport
    {
        IBasedOnSupport BasedOn
        {
            get;
        }
    }

    public interface IAccountEntry : IDataObject
    {
        CompanyProfile CompanyProfile
        {
            get;
        }

        Customer Customer
        {
            get;
        }

        [OrderByFields("ID")]
        [NotPersistent]
        String Name
        {
            get;
        }

        AccountEntryStatus AccountStatus
        {
            get;
        }

        IAccountEntry ClosingEntry
        {
            get;
        }

        [NotPersistent]
        String ClosingEntriesNames
        {
            get;
        }

        DataObjectCollection<IAccountEntry> ClosedEntries
        {
            get;
        }

        DateTime DateCreated
        {
            get;
        }

        DateTime Date
        {
            get;
        }

        decimal AccountAmount
        {
            get;
        }

        [NotPersistent]
        Reminder LastReminder
        {
            get;
        }

        [NotPersistent]
        String VoucherType
        {
            get;
        }

        Int32 Number
        {
            get;
        }

        DataObjectCollection<Reminder> Reminders
        {
            get;
        }

        void SetClosingItem(IAccountEntry closingEntry);
    }
}
