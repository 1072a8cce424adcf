/*
 * Base persistent type for the core entities, sharing its ancestor table. It owns a contained
 * collection of OwnedEntity objects paired to their Owner and gives subclasses session service
 * shortcuts and a default-culture fallback for translated values. It also guards writes: through
 * OnSetProperty, a property declared without a setter cannot be changed by SetProperty unless the
 * write goes through SetProtectedProperty.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Indexing;
using DataObjects.NET.Modeling;
using Alrato.Common;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Core.Entities
{
    [ShareAncestorTable]
    public abstract class EntityBase : DataObject
    {
        /// <summary>
        /// Counts the SetProtectedProperty calls in progress, so nested calls stay allowed;
        /// OnSetProperty allows read-only writes while it is above zero.
        /// </summary>
        private int allowSetReadOnlyFields;

        /// <summary>
        /// Paired with OwnedEntity.Owner, so setting an owned entity's Owner adds it to this
        /// collection.
        /// </summary>
        [PairTo(typeof (OwnedEntity), "Owner")]
        [Contained]
        public abstract DataObjectCollection<OwnedEntity> SubObjects { get; }

        #region convenient service property getters

        /// <summary>
        /// gets the current CreationService
        /// </summary>
        [Transactional(TransactionMode.Disabled), NotPersistent]
        protected CreationService Create
        {
            // Each access asks the session for the service anew; nothing is cached in the entity.
            get { return Session.GetService<CreationService>(); }
        }

        /// <summary>
        /// gets the current LookupService
        /// </summary>
        [Transactional(TransactionMode.Disabled), NotPersistent]
        protected LookupService Lookup
        {
            get { return Session.GetService<LookupService>(); }
        }

        /// <summary>
        /// gets the current OnlineService
        /// </summary>
        [Transactional(TransactionMode.Disabled), NotPersistent]
        protected OnlineService OnlineService
        {
            get { return Session.GetService<OnlineService>(); }
        }

        /// <summary>
        /// gets the current VatService
        /// </summary>
        [Transactional(TransactionMode.Disabled), NotPersistent]
        protected VatService VatService
        {
            get { return Session.GetService<VatService>(); }
        }

        #endregion

        protected virtual string GetTranslatableProperty(string name)
        {
            // Uses the value GetProperty(name) returns, and if that is null it reads the default
            // culture's value instead, so a missing German text falls back to the English one.
            return (string) (GetProperty(name) ?? GetProperty(name, GetDefaultCulture()));
        }

        /// <summary>
        /// gets the default culture of the current Session's Domain
        /// </summary>
        /// <returns></returns>
        public virtual Culture GetDefaultCulture()
        {
            return Session.Domain.Cultures.DefaultCulture;
        }

        /// <summary>
        /// sets the specified property if its value is changeable or writing is explicitly required
        /// </summary>
        [Transactional(TransactionMode.Disabled)]
        protected void SetProtectedProperty(string name, object value)
        {
            // The decrement in finally keeps the counter balanced even when SetProperty throws.
            allowSetReadOnlyFields++;
            try
            {
                SetProperty(name, value);
            }
            finally
            {
                allowSetReadOnlyFields--;
            }
        }

        /// <summary>
        /// sets the specified property if its value is changeable or writing is explicitly required
        /// </summary>
        [Transactional(TransactionMode.Disabled)]
        protected void SetProtectedProperty(string name, Culture culture, object value)
        {
            allowSetReadOnlyFields++;
            try
            {
                SetProperty(name, culture, value);
            }
            finally
            {
                allowSetReadOnlyFields--;
            }
        }

        protected override void OnSetProperty(string name, Culture culture, object value)
        {
            base.OnSetProperty(name, culture, value);
            // PropertyInfo.CanWrite is false only for properties with no setter, such as
            // OwnedEntity.Owner, which is why OwnedEntity.OnCreate sets it through
            // SetProtectedProperty.
            PropertyInfo property = Type.SourceType.GetProperty(name);
            // The guard does not apply during creation or removal, inside SetProtectedProperty, or
            // for names that are not CLR properties of the source type.
            if (!IsCreating && !IsRemoving && allowSetReadOnlyFields <= 0 && property != null &&
                !property.CanWrite)
            {
                // Clearing a reference to null is still allowed when its current target is itself
                // being removed.
                var da = GetProperty(name, culture) as DataObject;
                if (da != null && da.IsRemoving && value == null)
                    return;
                throw new InvalidOperationException(name +
                                                    " cannot be changed using public method SetProperty. Use SetProtectedProperty instead.");
            }
        }
    }
}
