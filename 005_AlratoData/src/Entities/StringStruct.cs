/*
 * Value type holding one string that never reads back as null: a null is stored as "" through the
 * setter and is read as "". Equals also accepts a plain string, so new
 * StringStruct("a").Equals("a") is true. The hash code comes from the string.
 */
using System;

using DataObjects.NET;
using DataObjects.NET.Attributes;

namespace Alrato.Data.Entities
{
	public struct StringStruct
	{
		public StringStruct(string value)
		{
            this.value = value;
		}

        [Nullable]
        [DbName("Value")]
        private string value;
        public string Value { get { return value ?? (value = ""); } set { this.value = value ?? ""; } }

        public override bool Equals(object obj)
        {
            return Object.Equals(Value, obj is StringStruct ? ((StringStruct)obj).Value : obj);
        }
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
	}
}
