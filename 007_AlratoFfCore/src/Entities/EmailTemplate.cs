/*
 * A named email template with a subject and a body, owned by the collection's owner and added to
 * that collection.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
    public abstract class EmailTemplate : OwnedEntity
    {
        /// <summary>
        /// Only the collection is checked; name, subject and body are stored as given, null
        /// included.
        /// </summary>
        protected virtual void OnCreate(DataObjectCollection collection, string name, string subject, string body)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            this.OnCreate(collection.Owner);
            this.Name = name;
            this.Subject = subject;
            this.Body = body;
            collection.Add(this);
        }
        [Length(50)]
        public new abstract string Name { get; set; }
        [Length(255)]
        public abstract string Subject { get; set; }
        [SqlType((SqlType)23)]
        public abstract string Body { get; set; }
    }
}
