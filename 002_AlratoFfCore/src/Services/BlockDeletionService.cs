/*
 * Stops a reference marked with BlockDeletionAttribute from being cleared while the object it
 * points to is being removed. The class is a data-object event watcher. Every hook is an empty
 * virtual method except the property-set hook, so a derived service overrides only the events it
 * needs. When a marked field is set to null on an object that is not itself being removed, the
 * hook reads the field's current target with security disabled. If that target is being removed,
 * it throws ObjectIsInUseException.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Serialization;
using Alrato.Ff.Core.Exceptions;
using System;
using System.Runtime.Serialization;

namespace Alrato.Ff.Core.Services
{
  public abstract class BlockDeletionService : DataService, IDataObjectEventWatcher
  {

    /// <summary>
    /// Empty hooks like this one only satisfy IDataObjectEventWatcher. Overriding them in a derived
    /// class leaves the deletion check in OnDataObjectSetProperty untouched.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectCreated([NotNull] DataObject dataObject)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectPersisted([NotNull] DataObject dataObject)
    {
    }

    /// <summary>
    /// Removal itself is not intercepted here. The check runs when a marked reference is set to
    /// null, and it uses the target's IsRemoving flag.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectRemove([NotNull] DataObject dataObject)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectBeforeReload([NotNull] DataObject dataObject, ref bool skipReload)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectLoad([NotNull] DataObject dataObject, bool reload)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectSerializeIdentity(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectDeserializeIdentity(DataObject dataObject, ref DataObject deserializationResult, Serializer serializer, SerializationInfo info, StreamingContext context)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectSerializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectDeserializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectPropertyDeserializationError(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, string propertyName, Culture culture, Exception exception)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectDeserialized(DataObject dataObject, Serializer serializer)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectGraphDeserialized(DataObject dataObject, Serializer serializer)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectGetProperty(DataObject dataObject, string name, Culture culture, object value)
    {
    }

    /// <summary>
    /// Example: field F of object A carries BlockDeletionAttribute and points to B, which is being
    /// removed. Setting A.F to null throws ObjectIsInUseException for B. A non-null value, an
    /// unmarked field, or an A that is itself being removed returns without a check.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectSetProperty(DataObject dataObject, string name, Culture culture, object value)
    {
      // The null test comes first, so the field metadata lookup is skipped for ordinary
      // assignments.
      if(value==null)
        if(dataObject.Type.Fields[name].GetAttribute(typeof(BlockDeletionAttribute)) != null)
          if(!dataObject.IsRemoving)
            using(var disabler = CreateSecurityDisabler()) {
              // The target is read back from the object because the hook's value argument is null
              // here. A value that is not a DataObject becomes null through the as cast and is
              // ignored.
              var pointedObject = dataObject.GetProperty(name) as DataObject;
              if(pointedObject!=null)
                if(pointedObject.IsRemoving)
                  throw new ObjectIsInUseException(pointedObject);
            }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectPropertyChanged(DataObject dataObject, string name, Culture culture, object value)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectPropertyContentChanging(DataObject dataObject, string name, Culture culture, object value)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Transactional(TransactionMode.Disabled)]
    public virtual void OnDataObjectPropertyContentChanged(DataObject dataObject, string name, Culture culture, object value)
    {
    }

  }
}
