/*
 * Guards references marked with BlockDeletionAttribute. When such a field on an object is about to
 * be set to null while the object it still points at is being removed, the setter hook throws
 * ObjectIsInUseException, so that removal cannot go through by clearing the reference. The class
 * plugs into DataObjects.NET as an IDataObjectEventWatcher, and every other callback is an empty
 * virtual hook. All callbacks are marked TransactionRequired, so they run inside a transaction.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using DataObjects.NET;
using Alrato.Ff.Core.Exceptions;
using DataObjects.NET.Serialization;
using DataObjects.NET.Attributes;

namespace Alrato.Ff.Core.Services
{
    /// <summary>
    /// Abstract, so it cannot be instantiated itself; a concrete subclass inherits the deletion
    /// check in OnDataObjectSetProperty and may override any of the empty hooks.
    /// </summary>
    public abstract class BlockDeletionService : DataService, IDataObjectEventWatcher
    {
        /// <summary>
        /// Like every handler here except OnDataObjectSetProperty, this one has no body, so the
        /// event passes through untouched unless a subclass overrides it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectCreated(DataObject dataObject)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectPersisted(DataObject dataObject)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectRemove(DataObject dataObject)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectBeforeReload(DataObject dataObject, ref bool skipReload)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectLoad(DataObject dataObject, bool reload)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectSerializeIdentity(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectDeserializeIdentity(DataObject dataObject, ref DataObject deserializationResult, Serializer serializer, SerializationInfo info, StreamingContext context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectSerializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectDeserializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectPropertyDeserializationError(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, string propertyName, Culture culture, Exception exception)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectDeserialized(DataObject dataObject, Serializer serializer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectGraphDeserialized(DataObject dataObject, Serializer serializer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectGetProperty(DataObject dataObject, string name, Culture culture, object value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectSetProperty(DataObject dataObject, string name, Culture culture, object value)
        {
            // Three conditions, checked left to right. The new value must be null, so only
            // clearing a reference is guarded, and this cheap test skips the metadata lookup
            // otherwise. The field named by name must carry BlockDeletionAttribute. The owner
            // itself must not be removing, so an object that is being deleted may still drop its
            // own marked references.
            if (value == null && dataObject.Type.Fields[name].GetAttribute(typeof (BlockDeletionAttribute)) != null && !dataObject.IsRemoving)
            {
                // The current value is read inside the scope returned by CreateSecurityDisabler,
                // and the using block disposes it on exit, including when the exception below is
                // thrown.
                using (CreateSecurityDisabler())
                {
                    // The check relies on GetProperty still returning the value held before this
                    // set. The as cast yields null for values that are not DataObjects, and those
                    // pass.
                    var existing = dataObject.GetProperty(name) as DataObject;
                    if (existing != null && existing.IsRemoving)
                    {
                        // Example: object A has a marked field pointing at B. While B is removing,
                        // setting that field to null outside A's own removal ends here, and the
                        // set is refused.
                        throw new ObjectIsInUseException(existing);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectPropertyChanged(DataObject dataObject, string name, Culture culture, object value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectPropertyContentChanging(DataObject dataObject, string name, Culture culture, object value)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Transactional(TransactionMode.TransactionRequired)]
        public virtual void OnDataObjectPropertyContentChanged(DataObject dataObject, string name, Culture culture, object value)
        {
        }
    }
}
