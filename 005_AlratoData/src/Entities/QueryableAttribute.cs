/*
 * Marker attribute with no members that tags a target as queryable.
 */
using System;

namespace Alrato.Data.Entities
{
    public class QueryableAttribute : Attribute
    {
        public QueryableAttribute()
            : base()
        {
        }
    }
}
