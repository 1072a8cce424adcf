/*
 * Enforces per-type permissions by watching data object events. For objects that implement
 * ITypeBasedSecurity, and only while the session has security enabled, four kinds of event demand
 * the matching generic permission for the object's record type. Creation demands create, reading a
 * property demands read, setting or changing a property's content demands change, and removal
 * demands delete. The permissions come from GenericPermission.GetPermission, so the cached
 * instance demanded here is the same one that ReplaceWithGenericPermissions produces. The
 * remaining hooks are empty virtual methods that a derived service can override.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Serialization;
using System.Collections;
using DataObjects.NET.Security;
using Alrato.Data.Permissions;
using DataObjects.NET.Security.Permissions;
using Alrato.Data.Entities;
using System.Runtime.Serialization;

namespace Alrato.Data.Services
{
  public abstract class TypeBasedSecurityService : DataService, IDataObjectEventWatcher
  {
    /// <summary>
    /// Put this on a property to exempt it from the read and change demands below; creation and
    /// removal still demand their permissions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property), Serializable]
    public sealed class IgnoreTypeBasedSecurityAttribute : Attribute
    { }

    #region IDataObjectEventWatcher Members

    /// <summary>
    /// Each hook is declared to run in a new transaction.
    /// </summary>
    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectBeforeReload(DataObject dataObject, ref bool skipReload) { }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectCreated(DataObject dataObject)
    {
      if (dataObject is ITypeBasedSecurity && Session.IsSecurityEnabled)
      {
        // Demands create for the record type given by the object's SourceType; property attributes
        // play no part here.
        dataObject.Demand(GenericPermission.GetPermission(typeof(GenericCreatePermission<>), dataObject.Type.SourceType));
      }
    }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectDeserializeIdentity(DataObject dataObject, ref DataObject deserializationResult, Serializer serializer, SerializationInfo info, StreamingContext context) { }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectDeserialized(DataObject dataObject, Serializer serializer) { }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectDeserializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields) { }
    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectGraphDeserialized(DataObject dataObject, Serializer serializer) { }
    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectGetProperty(DataObject dataObject, string name, Culture culture, Object value)
    {
      if (dataObject is ITypeBasedSecurity && Session.IsSecurityEnabled)
      {
        // name is looked up in the type's Fields, and the attribute on that field decides whether
        // read is demanded.
        if (dataObject.Type.Fields[name].GetAttribute(typeof(IgnoreTypeBasedSecurityAttribute)) == null)
          dataObject.Demand(GenericPermission.GetPermission(typeof(GenericReadPermission<>), dataObject.Type.SourceType));
      }
    }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectLoad(DataObject dataObject, bool reload) { }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectPersisted(DataObject dataObject) { }


    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectPropertyDeserializationError(DataObject dataObject, Serializer serializer,
      SerializationInfo info, StreamingContext context, string propertyName, Culture culture, Exception exception) { }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectPropertyChanged(DataObject dataObject, string name, Culture culture, Object value) { }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectPropertyContentChanged(DataObject dataObject, string name, Culture culture, Object value) { }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectPropertyContentChanging(DataObject dataObject, string name, Culture culture, Object value)
    {
      if (dataObject is ITypeBasedSecurity && Session.IsSecurityEnabled)
      {
        // Content changes are checked the same way as a direct set in OnDataObjectSetProperty,
        // with the same attribute exemption.
        if (dataObject.Type.Fields[name].GetAttribute(typeof(IgnoreTypeBasedSecurityAttribute)) == null)
          dataObject.Demand(GenericPermission.GetPermission(typeof(GenericChangePermission<>), dataObject.Type.SourceType));
      }
    }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectRemove(DataObject dataObject)
    {
      if (dataObject is ITypeBasedSecurity && Session.IsSecurityEnabled)
      {
        // Removal demands delete with no per-property exemption.
        dataObject.Demand(GenericPermission.GetPermission(typeof(GenericDeletePermission<>), dataObject.Type.SourceType));
      }
    }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectSerializeIdentity(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context) { 
    
    }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectSerializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields) { }

    [Transactional(TransactionMode.New)]
    public virtual void OnDataObjectSetProperty(DataObject dataObject, string name, Culture culture, Object value)
    {
      if (dataObject is ITypeBasedSecurity && Session.IsSecurityEnabled)
      {
        // A property without the ignore attribute needs change permission on the record type
        // before it can be set.
        if (dataObject.Type.Fields[name].GetAttribute(typeof(IgnoreTypeBasedSecurityAttribute)) == null)
          dataObject.Demand(GenericPermission.GetPermission(typeof(GenericChangePermission<>), dataObject.Type.SourceType));
      }
    }
    #endregion
  }
}
