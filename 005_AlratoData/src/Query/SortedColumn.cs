/*
 * Holds a column name and a sort direction that are turned into a query's sort order. ToString
 * gives text such as "Name (Ascending)". The field attributes set the storage names, limit the
 * name to 100, and allow it to be null.
 */
using DataObjects.NET.Attributes;

namespace Alrato.Data.Query
{
    /// <summary>
    /// As a struct, a SortedColumn is copied on assignment, so changing Name on a copy read from a
    /// list leaves the stored entry unchanged.
    /// </summary>
    public struct SortedColumn
    {
        #region fields

        [LengthAttribute(100)]
        [NullableAttribute]
        [DbName("Name")]
        string name;
        [DbName("Direction")]
        SortDirection direction;

        #endregion

        #region constructors

        /// <summary>
        /// Sorts ascending by default.
        /// </summary>
        public SortedColumn(string name)
            : this(name, SortDirection.Ascending)
        {
        }

        public SortedColumn(string name, SortDirection direction)
        {
            this.name = name;
            this.direction = direction;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public SortDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public override string ToString()
        {
            return Name + " (" + Direction + ")";
        }
        #endregion
    }
}
