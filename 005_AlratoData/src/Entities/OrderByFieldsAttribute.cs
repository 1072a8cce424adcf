/*
 * Declares a property-level attribute that holds a list of field names; its constructor copies
 * every string passed into a StringCollection, exposed as Fields.
 */
using System;
using System.Collections.Specialized;

namespace Alrato.Data.Entities{

    [AttributeUsage(AttributeTargets.Property,
      Inherited = true, AllowMultiple = false)]
    public sealed class OrderByFieldsAttribute : Attribute
    {

        private readonly StringCollection fields;

        public OrderByFieldsAttribute( params string[] fields)
        {
            this.fields = new StringCollection();
            // An empty argument list leaves Fields as an empty collection.
            this.fields.AddRange(fields);
        }

        public StringCollection Fields
        {
            get { return fields; }
        }
    }
}
