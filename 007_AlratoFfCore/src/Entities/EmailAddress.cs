/*
 * A named email address owned by the owner of the collection it is created into.
 */
using System;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
    public abstract class EmailAddress : OwnedEntity
    {
        /// <summary>
        /// All three arguments must be non-null. The entity takes the collection's owner as its own
        /// and is added to the collection only after Name and Address are set.
        /// </summary>
        protected virtual void OnCreate(DataObjectCollection<EmailAddress> collection, string name, string address)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            this.OnCreate(collection.Owner);
            this.Name = name;
            this.Address = address;
            collection.Add(this);
        }
        [Length(50)]
        public new abstract string Name { get; set; }
        [Length(128)]
        public abstract string Address { get; set; }
        /// <summary>
        /// Gives the name, then a colon and a space, then the address.
        /// </summary>
        public override string ToString()
        {
            return this.Name + ": " + this.Address;
        }
    }
}
