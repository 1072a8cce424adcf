using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Caching;
using DataObjects.NET.Core;
using DataObjects.NET.Exceptions;
using DataObjects.NET.Internals;
using DataObjects.NET.Metadata;
using DataObjects.NET.ObjectModel;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.Data;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// A dynamic object that provides snapshots of itself.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <see cref="SnapshotBase"/> allows the creation of a type of
	/// entity that will keep track of changes by keeping snapshots of
	/// its own past (unmodifiable) state.
	/// </para>
	/// <para>
	/// A snapshot is considered a private snapshot if it has not been
	/// locked yet, i.e. it can further be updated. Any further reference
	/// to a private snapshot that is already referenced
	/// will result in a <see cref="PrivateSnapshotIsAlreadyInUseException"/>.
	/// </para>
	/// </remarks>
	[Abstract]
	public abstract class SnapshotBase : OwnedEntity
	{
		/// <summary>
		/// Gets the change date.
		/// </summary>
		public abstract DateTime LastChange { get; }
		/// <summary>
		/// Determines if the object is a snapshot.
		/// </summary>
		[NotPersistent]
		public virtual Boolean IsSnapshot { get { return Original != null; } }
		/// <summary>
		/// Determines if the object is a private snapshot.
		/// </summary>
		[NotPersistent]
		public virtual Boolean IsPrivateSnapshot { get { return IsSnapshot && !IsReadOnly; } }
		/// <summary>
		/// Determines if the object belongs to a snapshot or is itself.
		/// </summary>
		public abstract Boolean IsReadOnly { get; }
		/// <summary>
		/// Gets the original object.
		/// </summary>
		[Nullable, BlockDeletion]
		public abstract SnapshotBase Original { get; set; }

		[ItemType(typeof(SnapshotBase)), ChangesTracking(ChangesTrackingMode.Disabled)]
		public abstract DataObjectCollection<SnapshotBase> Snapshots { get; }

		/// <summary>
		/// Gets the original object.
		/// </summary>
		/// <returns>The object itself or oldest snapshot.</returns>
		public virtual SnapshotBase GetOriginal()
		{
			// Follows Original links back to the root. Snapshots always point at the root, so the
			// chain is usually one step long.
			SnapshotBase result = this;

			while (result.Original != null)
				result = result.Original;

			return result;
		}

		/// <summary>
		/// Gets a snapshot for the object if object has been modified or
		/// itself if object wasn't modified.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Avoids the creation of new snapshots if the value is already available
		/// as a snapshot.
		/// </para>
		/// <para>
		/// The method is not atomic and should be called inside a transaction to keep
		/// the data integrity.
		/// </para>
		/// </remarks>
		[Transactional(TransactionMode.Disabled)]
		public SnapshotBase GetSnapshot()
		{
			SnapshotBase result = null;
			// Runs the lookup-or-create in one required transaction, so the count check and the
			// add happen together.
			Session.ExecTransactionally(TransactionMode.TransactionRequired, () => {
				result = getSnapshotInner();
			});
			return result;
		}

		private SnapshotBase getSnapshotInner()
		{
			// A locked snapshot is already immutable, so it serves as its own snapshot.
			if (IsReadOnly)
				return this;

			// The newest shared snapshot is reused while no tracked field has changed since it was
			// taken, which LastChange shows.
			if (Snapshots.Count > 0)
			{
				SnapshotBase snapshot = Snapshots[Snapshots.Count - 1];
				if (snapshot.LastChange == LastChange)
					return snapshot;
			}
			return CreateSnapshot(false);
		}

		/// <summary>
		/// Creates a private snapshot not bound by changes in the original.
		/// </summary>
		/// <remarks>
		/// <para>
		/// A private snapshot is an unmodifiable version of the object that is never
		/// updated if the original object is changed and that will not be shared
		/// through <see cref="GetSnapshot"/>.
		/// </para>
		/// <para>
		/// The method is not atomic and should be called inside a transaction to keep
		/// the data integrity.
		/// </para>
		/// </remarks>
		[Transactional(TransactionMode.Disabled)]
		public virtual SnapshotBase CreatePrivateSnapshot()
		{
			SnapshotBase result = null;
			Session.ExecTransactionally(TransactionMode.TransactionRequired, () => {
				result = CreateSnapshot(true);
			});
			return result;
		}

		protected virtual SnapshotBase CreateSnapshot(Boolean @private)
		{
			// The copy has the same type and the same owner as this object.
			SnapshotBase snapshot = (SnapshotBase)Session.CreateObject(Type.SourceType, Owner);

			// Snapshots of snapshots are linked to the root, never to an intermediate copy.
			snapshot.Original = IsSnapshot ? Original : this;
			foreach (Field field in Type.Fields)
			{
				// Only fields whose declared type derives from SnapshotBase are copied; other
				// fields are left at the new object's defaults.
				if(field.DeclaredField.Type.SourceType.IsSubclassOf(typeof(SnapshotBase)))
					snapshot.SetProtectedProperty(field.Name, GetProperty(field.Name));
			}
			// Copying LastChange is what lets getSnapshotInner recognise the copy as current.
			snapshot.SetProtectedProperty(TypeHelper.PropertyName((SnapshotBase c) => c.LastChange), this.LastChange);
			if (!@private)
			{
				// Only shared snapshots are listed and locked. Private ones stay writable until
				// locked elsewhere.
				Snapshots.Add(snapshot);
				snapshot.SetProtectedProperty(TypeHelper.PropertyName<SnapshotBase>(p => p.IsReadOnly), true);
			}

			return snapshot;
		}

		/// <exclude/>
		protected override void OnPropertyChanged(String name, Culture culture, Object value)
		{
			// Only fields of a SnapshotBase-derived type count as tracked changes. This is checked
			// for the field's declared type.
			if (!IsRemoving && Type.Fields[name].DeclaredField.Type.SourceType.IsSubclassOf(typeof(SnapshotBase)))
			{
				if (IsReadOnly)
				{
					// Locked snapshots reject tracked edits, except during a data upgrade.
					if (!DataConnectionBase.IsUpgrading)
						throw new ObjectIsLockedException(this);
				}
				else
				{
					// Stamping the change time invalidates reuse of the latest shared snapshot.
					SetProtectedProperty(TypeHelper.PropertyName<SnapshotBase>(p => p.LastChange), DateTime.Now);
				}
			}

			base.OnPropertyChanged(name, culture, value);
		}

		/// <exclude/>
		protected override void OnSetProperty(String name, Culture culture, Object value)
		{
			// A private snapshot may have only one referrer; a second reference throws.
			if (name == TypeHelper.PropertyName<SnapshotBase>(p => p.Referers) && IsPrivateSnapshot && Referers > 0)
				throw new PrivateSnapshotIsAlreadyInUseException();

			base.OnSetProperty(name, culture, value);
		}

		/// <exclude/>
		protected override Boolean IgnoreReferer(String propertyName, DataObject referer)
		{
			// The original's own Snapshots list does not count as a referrer, so snapshots are not
			// kept in use by it.
			return (propertyName == TypeHelper.PropertyName<SnapshotBase>(p => p.Snapshots) && referer is SnapshotBase) ||
				base.IgnoreReferer(propertyName, referer);
		}

		/// <exclude/>
		protected SnapshotBase()
		{
		}
	}
}
