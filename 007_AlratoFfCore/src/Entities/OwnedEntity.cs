using System;
using System.Data.SqlTypes;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Indexing;
using DataObjects.NET.Security;

namespace Alrato.Ff.Core.Entities
{
    public abstract class OwnedEntity : EntityBase
    {
        public abstract EntityBase Owner { get; }

        /// <summary>
        /// gets or sets the number of references referring to this item
        /// </summary>
        public abstract int Referers { get; set; }

        [Nullable]
        protected abstract DateTime AllowDeletion { get; set; }

        public override DataObject SecurityParent
        {
            get
            {
                DataObject securityParent;
                // Reading Owner is done with security disabled so finding the parent never fails
                // on the owner's permissions.
                using (CreateSecurityDisabler())
                    securityParent = Owner ?? base.SecurityParent;
                return securityParent;
            }
        }

        /// <summary>
        /// invalidates manual creation of OwnedEntity instances. Can only get referenced via a collection
        /// </summary>
        protected override void OnCreate()
        {
            // The parameterless creation path always throws; instances must be created with an
            // owner.
            throw new Common.Exceptions.UseOfInvalidConstructorException(Type.SourceType);
        }

        protected virtual void OnCreate(IDataObject owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            SetProtectedProperty("Owner", owner);
            // A new item is not yet referenced, so its deletion time starts at the delay.
            AllowDeletion = GetDeletionDelay();
        }

        protected override void OnReference(DataObject referer, string propertyName, Culture culture)
        {
            // Counts every reference except those marked ignored by IgnoreReferer; the same check
            // on dereference keeps the count balanced.
            if (!IgnoreReferer(propertyName, referer))
                Referers++;
            base.OnReference(referer, propertyName, culture);
        }

        protected override void OnDereference(DataObject referer, string propertyName, Culture culture)
        {
            if (!IgnoreReferer(propertyName, referer))
                Referers--;
            base.OnDereference(referer, propertyName, culture);
        }

        protected override void OnPropertyChanged(string name, Culture culture, object value)
        {
            if (name == "Referers")
            {
                // When the last reference goes the deletion time restarts; while referenced,
                // AllowDeletion stays null.
                if (Referers == 0)
                    AllowDeletion = GetDeletionDelay();
                else
                    (this).SetProperty("AllowDeletion", null);
            }
            base.OnPropertyChanged(name, culture, value);
        }

        /// <summary>
        /// gets the point in time from which an unreferenced item may be deleted
        /// </summary>
        protected virtual DateTime GetDeletionDelay()
        {
            return DateTime.Now.AddHours(5); // at least 5 hours
        }

        /// <summary>
        /// indicates whether the specified referer is to be ignored by referer counting and thus sorting, e.g. when the referer
        /// changes frequently and is not really in use
        /// </summary>
        protected virtual bool IgnoreReferer(string propertyName, DataObject referer)
        {
            return false;
        }
    }
}
