using DataObjects.NET.ObjectModel;
using DataObjects.NET;

namespace Alrato.Data
{
    /// <summary>
    /// Represents a DataObject was changed through a SetPropertyValue method.
    /// </summary>
    public class AutoChangeEventArgs : ChangeEventArgs
    {
        internal object _NewValue;
        internal object _OldValue;
        /// <summary>
        /// Empty when created by the constructor that takes no property.
        /// </summary>
        readonly string _Property = "";

        public AutoChangeEventArgs(ChangeType type, DataObject obj, string Property, object OldValue, object NewValue)
            : base(type, obj)
        {
            _Property = Property;
            _OldValue = OldValue;
            _NewValue = NewValue;
        }

        /// <summary>
        /// Leaves Property empty and both values null.
        /// </summary>
        public AutoChangeEventArgs(ChangeType type, DataObject obj)
            : base(type, obj)
        {
        }

        /// <summary>
        /// Gets the name of property/field that has been changed.
        /// </summary>
        /// <see cref="Field"/>
        public string Property
        {
            get { return _Property; }
        }

        /// <summary>
        /// Gets the previous value (before update) of field referenced by <see cref="Property"/> property.
        /// </summary>
        public object OldValue
        {
            get { return _OldValue; }
        }

        /// <summary>
        /// Gets the new value (after update) of field referenced by <see cref="Property"/> property.
        /// </summary>
        public object NewValue
        {
            get { return _NewValue; }
        }

        /// <summary>
        /// Returns whether ChangeEventArgs instance is an instance of <see cref="AutoChangeEventArgs"/>.
        /// </summary>
        public override bool IsAutoEvent
        {
            get { return true; }
        }
    }
}
