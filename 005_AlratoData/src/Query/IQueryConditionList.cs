/*
 * A list of query conditions that stamps each added or assigned condition with the owner given at
 * construction. On removal it clears that owner and notifies the owner through OnQueryChanged. Add
 * skips duplicates by returning the index already held. RemoveAt and Clear both go through Remove,
 * so every removal gets the same owner handling.
 */
using System;
using System.Collections;

namespace Alrato.Data.Query
{
    [Serializable]
    public class IQueryConditionList : ArrayList
    {
        private readonly IQueryConditionOwner owner;
    
        public IQueryConditionList(IQueryConditionOwner owner)
        {
            this.owner = owner;
        }

        // Properties

        public new IQueryCondition this[int index]
        {
            get { return (IQueryCondition) base[index]; }
            set 
            { 
                base[index] = value;
                value.Owner = owner;
            }
        }
    
        /// <summary>
        /// Adds the condition without setting its owner and without the duplicate check.
        /// </summary>
        internal void AddWithNoRegistering(IQueryCondition value)
        {
            base.Add(value);
        }

        // Methods
    
        public override int Add(object value) 
        {
            return Add((IQueryCondition) value);
        }

        public int Add(IQueryCondition value)
        {
            value.Owner = owner;
            // A duplicate still has its owner set before the earlier index is returned.
            if (Contains(value))
                return IndexOf(value);
            return base.Add(value);
        }
    
        public override void AddRange(ICollection values) 
        {
            foreach (IQueryCondition item in values)
            {
                this.Add(item);
            }
        }

        public override void Remove(object value)
        {
            // The owner is notified only when the condition belongs to this list's owner. The
            // element is removed whether or not it does.
            if (((IQueryCondition)value).Owner == owner)
            {
                ((IQueryCondition)value).Owner = null;
                owner.OnQueryChanged(value, new QueryChangedArgs((IQueryCondition)value));
            }
            if (this.Contains(value))
                base.RemoveAt(IndexOf(value));
        }

        public override void RemoveAt(int index)
        {
            Remove(this[index]);
        }

        public override void Clear()
        {
            // Removing from the front one element at a time makes each element pass through Remove
            // and its owner notification.
            while (Count > 0)
                RemoveAt(0);
        }
    }
}
