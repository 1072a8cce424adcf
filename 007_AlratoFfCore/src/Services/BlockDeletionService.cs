/*
 * Acts as a base for data services that watch data object events, where every watcher hook is an
 * empty virtual method except the set-property hook. That hook handles a property whose field
 * carries BlockDeletionAttribute being set to null on an object that is not itself being removed.
 * It reads the value the property currently holds, with security checks disabled, and throws
 * ObjectIsInUseException if the referred object is being removed.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Serialization;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.Core.Services
{
	/// <summary>
	/// A Service base which implements <see cref="IDataObjectEventWatcher"/>. It is intended to block deletion of 
	/// an object with accorduing properties type has <see cref="BlockDeletionAttribute"/>
	/// </summary>
	public abstract class BlockDeletionService : DataService, IDataObjectEventWatcher
	{
		/// <summary>
		/// Empty hooks like this one do nothing here; each is virtual, so a derived service can add
		/// behaviour for a single event.
		/// </summary>
		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectCreated(DataObject dataObject)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectPersisted(DataObject dataObject)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectRemove(DataObject dataObject)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectBeforeReload(DataObject dataObject, ref bool skipReload)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectLoad(DataObject dataObject, bool reload)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectSerializeIdentity(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectDeserializeIdentity(DataObject dataObject, ref DataObject deserializationResult, Serializer serializer, SerializationInfo info, StreamingContext context)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectSerializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectDeserializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectPropertyDeserializationError(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, string propertyName, Culture culture, Exception exception)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectDeserialized(DataObject dataObject, Serializer serializer)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectGraphDeserialized(DataObject dataObject, Serializer serializer)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectGetProperty(DataObject dataObject, string name, Culture culture, object value)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectSetProperty(DataObject dataObject, string name, Culture culture, object value)
		{
			// Only clearing a reference is checked; assigning any non-null value returns at once.
			if ((value == null))
			{
				// The field is looked up on the object's type by property name; without the
				// attribute the set goes ahead unchecked.
				if ((dataObject.Type.Fields[name].GetAttribute(typeof(BlockDeletionAttribute)) != null))
				{
					// When the holder is itself being removed, clearing its references is not
					// blocked.
					if (!dataObject.IsRemoving)
					{
						// The disabler is disposed when the using block ends, so security checks
						// are off only for reading the current value.
						using (IDisposable securityDisabler = CreateSecurityDisabler())
						{
							// The as cast yields null for a value that is not a DataObject, which
							// lets the check below pass.
							DataObject referredObject = dataObject.GetProperty(name) as DataObject;
							if (((referredObject != null) && referredObject.IsRemoving))
							{
								// Example: A.Owner is marked with the attribute and points to B;
								// while B is removing and A is not, setting A.Owner to null throws
								// here.
								throw new ObjectIsInUseException(referredObject);
							}
						}
					}
				}
			}
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectPropertyChanged(DataObject dataObject, string name, Culture culture, object value)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectPropertyContentChanging(DataObject dataObject, string name, Culture culture, object value)
		{
		}

		[Transactional(TransactionMode.Default)]
		public virtual void OnDataObjectPropertyContentChanged(DataObject dataObject, string name, Culture culture, object value)
		{
		}
	}
}
