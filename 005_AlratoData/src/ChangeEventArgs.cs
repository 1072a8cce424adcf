using System;
using DataObjects.NET;
using DataObjects.NET.ObjectModel;

namespace Alrato.Data
{
    /// <summary>
    /// Describes one change to a DataObject, capturing its type, ID, session and version when
    /// created.
    /// </summary>
    public class ChangeEventArgs : EventArgs
    {
        readonly ChangeType _ChangeType;
        readonly DataObject _DataObject;
        readonly long _DataObjectID;
        readonly DataObjects.NET.ObjectModel.Type _DataObjectType;
        readonly Session session;
        int _VersionID;

        /// <summary>
        /// obj must not be null; its details are read at once so they remain available after the
        /// object is deleted.
        /// </summary>
        public ChangeEventArgs(ChangeType type, DataObject obj)
        {
            _ChangeType = type;
            _DataObject = obj;
            _DataObjectType = obj.Type;
            _DataObjectID = obj.ID;
            session = obj.Session;
            UpdateVersionID();
        }

        /// <summary>
        /// Gets the ID or primary key value of DataObject that was changed.
        /// </summary>
        public long DataObjectID
        {
            get { return _DataObjectID; }
        }

        internal DataObject DataObject
        {
            get { return _DataObject; }
        }

        public Session Session
        {
            get { return session; }
        }

        /// <summary>
        /// Gets the Type of DataObject that was changed.
        /// </summary>
        public DataObjects.NET.ObjectModel.Type DataObjectType
        {
            get { return _DataObjectType; }
        }
        
        /// <summary>
        /// Gets the type of change that has occurred i.e. what happened with DataObject.
        /// </summary>
        /// <seealso cref="ChangeType"/>
        public ChangeType ChangeType
        {
            get { return _ChangeType; }
        }
        
        public int VersionID
        {
            get { return _VersionID;  }
        }

        /// <summary>
        /// Returns whether ChangeEventArgs instance is an instance of <see cref="AutoChangeEventArgs"/> and the DataObject was changed through a SetPropertyValue method.
        /// </summary>
        public virtual bool IsAutoEvent
        {
            get { return false; }
        }

        /// <summary>
        /// Refreshes the stored version from the object, which may have moved on since this was
        /// created.
        /// </summary>
        internal void UpdateVersionID()
        {
            _VersionID = _DataObject.VersionID;
        }
    }
}
