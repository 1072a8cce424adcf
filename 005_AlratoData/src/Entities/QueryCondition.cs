/*
 * Abstract persistent base for one condition in a query tree, stored as a DataObjects.NET entity.
 * Each condition has an owner, which is either another condition (a group) or a query, and Query
 * climbs that chain to find the query at the root. Changes to Reverse or Operator are reported
 * through OnQueryChanged, which hands them up the same owner chain. An instance must be created
 * through an OnCreate overload that takes an owner, and subclasses supply the OQL text, its
 * parameters and the in-memory check.
 */
using System;
using System.Collections.Generic;

using DataObjects.NET;
using DataObjects.NET.Attributes;

using Alrato.Data.Query;
using Alrato.Data.Services;

namespace Alrato.Data.Entities
{
    [NotVersionized]
    [Abstract]
    public abstract class QueryCondition : DataObject,
        IQueryCondition
    {
        [Nullable(false)]
        public abstract IQueryConditionOwner Owner { get; set; }
        /// <summary>
        /// The explicit interface setter casts the incoming owner to the type the persistent
        /// property uses, so an owner of any other type throws InvalidCastException.
        /// </summary>
        Alrato.Data.Query.IQueryConditionOwner IQueryCondition.Owner { get { return Owner; } set { Owner = (IQueryConditionOwner)value; } }
        [NotPersistent]
        public virtual IQuery Query
        {
            // Walks up through condition owners until it meets a query. For example, for a
            // condition inside a group inside a query, the group is a condition, so its Owner is
            // read next, and that owner is returned.
            get { 
                Alrato.Data.Query.IQueryConditionOwner owner = Owner;
                do
                {
                    if (owner is IQuery)
                        return (IQuery)owner;
                    else if (owner is IQueryCondition)
                        owner = ((IQueryCondition)owner).Owner;
                    else
                        break;
                }
                while (true);
                // Reached when the chain ends at an owner that is neither a query nor a condition,
                // and that includes a null owner.
                return null;
            }
        }

        public abstract Operator Operator { get; set; }
        public abstract bool Reverse { get; set; }
        public abstract bool Hidden { get; set; }
        public abstract bool Disabled { get; set; }
        [NotPersistent]
        public virtual bool SupportsOQL
        {
            get { return true; }
        }
        [NotPersistent]
        public virtual bool NeedsValidation
        {
            // By default, only a condition that cannot be written as OQL has to be checked object
            // by object.
            get { return !SupportsOQL; }
        }

        [Length(50)]
        public abstract string Key { get; set; }

        [NotPersistent]
        public abstract object Value { get; set; }

        [NotPersistent]
        public abstract string FieldName { get; }
        [NotPersistent]
        public abstract string OQLString { get; }
        [NotPersistent]
        public abstract List<QueryParameter> OQLParameters { get; }

        [NotPersistent]
        public abstract List<Operator> SupportedOperators { get; }

        /// <summary>
        /// The base condition depends on no types and matches no dependent objects, so subclasses
        /// override these two methods when they need to.
        /// </summary>
        public virtual List<DataObjects.NET.ObjectModel.Type> GetDependentTypes()
        {
            return new List<DataObjects.NET.ObjectModel.Type>();
        }

        public virtual QueryResult GetDependentObjects(DataObject obj)
        {
            return Session.CreateQueryResult();
        }

        public abstract bool Validates(DataObject o);

        /// <param name="forceCheck">Whether to start a query, which is going to be the most accurate check.
        /// Otherwise, this method will only check the DataObject against this query condition regardless
        /// if the condition is applicable or not.</param>
        public virtual bool Validate(DataObject o, bool forceCheck)
        {
            // Without forceCheck, the object is tested in memory against this condition alone.
            if (!forceCheck)
                return Validates(o);

            Alrato.Data.Query.IQuery q = Query;
            // Runs the owning query again with an extra ID filter for this object and passes this
            // condition in. The object counts as valid only when exactly one row comes back.
            return q.Session.GetService<QueryService>().ExecuteSearch(q, "ID = " + o.ID, this).Count == 1;
        }

        public virtual void Initialize(QueryResult qr)
        {
        }

        /// <summary>
        /// The parameterless creation path always throws, so every condition must be created with
        /// an owner.
        /// </summary>
        protected override void OnCreate() { throw new InvalidOperationException("Please give query as constructor parameter"); }
        protected virtual void OnCreate(IQueryConditionOwner owner) {
            OnCreate_SetOwner(owner);
        }
        private void OnCreate_SetOwner(IQueryConditionOwner owner)
        {
            // The owner is required, so a condition is never stored without a parent.
            if (owner == null)
                throw new ArgumentNullException("owner");
            Owner = owner;
        }
        /// <summary>
        /// Copies settings from the template, Disabled and Key too; the owner is set last.
        /// </summary>
        protected virtual void OnCreate(IQueryConditionOwner owner, IQueryCondition template) 
        {
            if (template == null)
                throw new ArgumentNullException("template");
            Operator = template.Operator;
            Value = template.Value;
            Reverse = template.Reverse;
            Hidden = template.Hidden;
            Disabled = template.Disabled;
            // Key is copied when the template is either the persistent condition or the
            // Alrato.Data.Query condition type.
            if (template is QueryCondition) Key = ((QueryCondition)template).Key;
            if (template is Alrato.Data.Query.QueryCondition) Key = ((Alrato.Data.Query.QueryCondition)template).Key;
            OnCreate_SetOwner(owner);
        }

        public override DataObject SecurityParent
        {
            get
            {
                // Security checks are switched off while Owner is read. A condition without an
                // owner falls back to the security service's query container.
                using (CreateSecurityDisabler())
                    return Owner != null ? (DataObject)Owner : ServiceShortcuts.GetSecurityService(Session).QueryContainer;
            }
        }

        public virtual void OnQueryChanged(object sender, QueryChangedArgs args)
        {
            // Passing the change to the owner makes it bubble up to the root query.
            if (Owner != null)
                Owner.OnQueryChanged(sender, args);
        }

        protected override void OnSetProperty(string name, Culture culture, object value)
        {
            // Only Reverse and Operator raise a change here, and they do so before the base class
            // stores the new value.
            if (name == "Reverse" || name=="Operator")
                OnQueryChanged(this, new QueryChangedArgs(this, name));
            base.OnSetProperty(name, culture, value);
        }
    }
}
