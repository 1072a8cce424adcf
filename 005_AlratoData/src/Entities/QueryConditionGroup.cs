/*
 * Persistent condition that groups child conditions under one Mode, and also acts as the owner of
 * those children. The Conditions collection is paired with each child's Owner, so adding a child
 * here sets its owner. OQL text, parameters, validation and the string form are all delegated to
 * static helpers on Alrato.Data.Query.QueryConditionGroup, which take this group as their
 * argument. Any change to the collection's contents raises a "Conditions" change that travels up
 * the owner chain. A group must be created with a mode, and it can also be built from a list of
 * subconditions or from a template group.
 */
using System;
using System.Collections.Generic;

using DataObjects.NET;
using DataObjects.NET.Attributes;

using Alrato.Data.Query;
using Alrato.Data.Services;

namespace Alrato.Data.Entities
{
    public abstract class QueryConditionGroup : QueryCondition, IQueryConditionGroup, IQueryConditionOwner
    {
        /// <summary>
        /// Paired with QueryCondition.Owner and marked contained, so the children belong to this
        /// group.
        /// </summary>
        [PairTo(typeof(QueryCondition), "Owner")]
        [ItemType(typeof(QueryCondition))]
        [Contained(true)]
        [ChangesTracking(ChangesTrackingMode.Independent)]
        public abstract DataObjectCollection<QueryCondition> Conditions { get; }

        [NotPersistent]
        public virtual List<IQueryCondition> VisibleConditions
        {
            get
            {
                // Leaves out hidden children and children that are being removed. The result is a
                // new list, so changing it does not touch Conditions.
                List<IQueryCondition> ret = new List<IQueryCondition>();
                foreach (QueryCondition cond in Conditions)
                    if (!cond.Hidden && !cond.IsRemoving)
                        ret.Add(cond);
                return ret;
            }
        }

        [Transactional(TransactionMode.Disabled)]
        public T AddCondition<T>(params object[] conditionParameters) where T : class, IQueryCondition
        {
            // Opens its own transaction scope. Creating the condition and raising the change then
            // either commit together or roll back together.
            TransactionController tController = Session.CreateTransactionController(TransactionMode.TransactionRequired);
            try
            {
                // QueryService builds the condition of type T with this group as owner, passing
                // conditionParameters on to it.
                T newCondition = Session.GetService<QueryService>().CreateQueryCondition<T>(this, conditionParameters);
                OnQueryChanged(this, new QueryChangedArgs(newCondition));
                tController.Commit();
                return newCondition;
            }
            catch (Exception e)
            {
                tController.Rollback(e);
                // After the rollback, the failure is wrapped in a new exception whose message
                // carries the requested type name.
                throw new Exception("Failed to add condition of type " + typeof(T).FullName, e);
            }
        }

        protected override void OnPropertyContentChanged(string name, Culture culture, object value)
        {
            // Every content change is reported under the name "Conditions", whichever property
            // changed.
            OnQueryChanged(this, new QueryChangedArgs(this, "Conditions"));
            base.OnPropertyContentChanged(name, culture, value);
        }

        public abstract QueryConditionGroupMode Mode { get; set; }

        #region QueryCondition Members

        public override string FieldName
        {
            get { return "QueryConditionGroup"; }
        }

        public override bool SupportsOQL
        {
            get { return Alrato.Data.Query.QueryConditionGroup.GetSupportsOQL(this); }
        }

        public override object Value
        {
            // A group has no value of its own: reading always gives null, and writes are ignored.
            get { return null; }
            set { }
        }

        public virtual IQueryCondition GetConditionByKey(string key)
        {
            // Linear scan that returns the first direct child with a matching key. Nested groups
            // are not searched, and null is returned when nothing matches.
            foreach (QueryCondition cond in Conditions)
                if (cond.Key == key)
                    return cond;
            return null;
        }

        public override string OQLString
        {
            get
            {
                return Alrato.Data.Query.QueryConditionGroup.GetOQLString(this);
            }
        }
        public override List<QueryParameter> OQLParameters
        {
            get
            {
                return Alrato.Data.Query.QueryConditionGroup.GetOQLParameters(this);
            }
        }

        public override bool Validates(DataObject o)
        {
            return Alrato.Data.Query.QueryConditionGroup.Validate(this, o);
        }

        public override bool NeedsValidation
        {
            get
            {
                return Alrato.Data.Query.QueryConditionGroup.GetNeedsValidation(this);
            }
        }


        public override List<Operator> SupportedOperators
        {
            get
            {
                // A group only supports the Custom operator.
                List<Operator> list = new List<Operator>();
                list.Add(Operator.Custom);
                return list;
            }
        }
        #endregion


        #region IQueryConditionOwner Members

        IQueryConditionList Alrato.Data.Query.IQueryConditionOwner.Conditions
        {
            get
            {
                // Builds a new list on each call and fills it with AddWithNoRegistering.
                IQueryConditionList list = new IQueryConditionList(this);
                foreach (IQueryCondition cond in Conditions)
                    list.AddWithNoRegistering(cond);
                return list;
            }
        }

        #endregion

        /// <summary>
        /// Throws so that a group is always created with a mode, either given directly or copied
        /// from a template.
        /// </summary>
        protected override void OnCreate(IQueryConditionOwner owner) { throw new InvalidOperationException("Please provide OQL"); }

        protected virtual void OnCreate(IQueryConditionOwner owner, QueryConditionGroupMode mode) {
            base.OnCreate(owner);
            Mode = mode;
        }
        protected virtual void OnCreate(IQueryConditionOwner owner, QueryConditionGroupMode mode, IEnumerable<IQueryCondition> subconditions) 
        {
            OnCreate(owner, mode);
            foreach (IQueryCondition cond in subconditions)
            {
                // Only persistent conditions can become children. Any other implementation throws,
                // and children already added stay in the collection.
                if (cond is QueryCondition)
                    Conditions.Add((QueryCondition)cond);
                else
                    throw new Exception("Cannot add conditions of type " + cond.GetType().FullName + " to a online QueryConditionGroup.");
            }
        }
        protected virtual void OnCreate(IQueryConditionOwner owner, IQueryConditionGroup template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            // Mode and the copied children are set before the base template overload copies the
            // shared settings and sets the owner.
            Mode = template.Mode;
            CopyConditionsFrom(template);
            base.OnCreate(owner, template);
        }

        public virtual void CopyConditionsFrom(Alrato.Data.Query.IQueryConditionOwner template)
        {
            // Each template child is recreated by QueryService with this group as owner. The
            // children are new conditions, not the template's own objects.
            foreach (IQueryCondition cond in template.Conditions)
                Conditions.Add(Session.GetService<QueryService>().CreateQueryCondition(this, cond));
        }

        public override string ToString()
        {
            return Alrato.Data.Query.QueryConditionGroup.ToString(this);
        }
    }
}
