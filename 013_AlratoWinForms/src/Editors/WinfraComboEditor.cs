/*
 * Combo editor that shows business-object references by their ID and turns an ID back into an
 * object on save. Before values are pushed it sets the data-enabled flag from the owner's change
 * permission and session, then loads the value; before saving it writes the value back unless the
 * editor is read-only, disabled or has errors, recording any exception as a binding error. Value
 * changes raise Dirty.
 */
using System;
using System.ComponentModel;
using DataObjects.NET;
using DataObjects.NET.Security.Permissions;
using DataObjects.NET.UI;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.WinForms.Editors
{
	public class WinfraComboEditor : UltraComboEditor, IBindableControl, IDirtyDetection
	{
		private bool dataEnabled = true;
		private bool enabled = true;

		public WinfraComboEditor()
		{
			ValueChanged += WinfraComboBox_ValueChanged;
		}

		public bool DataEnabled
		{
			get { return dataEnabled; }
			set
			{
				dataEnabled = value;
				CheckEnabled();
			}
		}

		public new bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				CheckEnabled();
			}
		}

		public void OnDataBinding(object sender, BindingEventArgs e)
		{
			if (e.BindingManager.Stage == BindingStage.BeforePushValues)
			{
				DataEnabled = true;
				var dObj = e.BindingDescriptor.PropertyOwner as DataObject;
				// Owners that are not business objects leave the editor enabled.
				if (dObj != null)
					DataEnabled = dObj.IsAllowed(ChangePermission.Value) && !dObj.Session.IsReadOnly;
				CheckEnabled();
				// A referenced object is loaded as its ID, and a null value of an object-typed
				// property as 0L.
				if (e.BindingDescriptor.PropertyValue is DataObject)
					Value = ((DataObject) e.BindingDescriptor.PropertyValue).ID;
				else if (typeof (DataObject).IsAssignableFrom(e.BindingDescriptor.PropertyType))
					Value = 0L;
				else Value = e.BindingDescriptor.PropertyValue;
			}
			if (e.BindingManager.Stage == BindingStage.BeforeSaveChanges && !ReadOnly && DataEnabled
				&& (e.BindingManager.GetErrors(e.Control)).Length == 0)
			{
				try
				{
					// A long value for an object-typed property is looked up as an ID in
					// Settings.Session; any other value is written as it is.
					if (Value is long && typeof(DataObject).IsAssignableFrom(e.BindingDescriptor.PropertyType))
						e.BindingDescriptor.PropertyValue = Settings.Session[(long)Value];
					else e.BindingDescriptor.PropertyValue = Value;
				}
				catch (Exception ex)
				{
					// Failed lookups or assignments are recorded as binding errors for this
					// control instead of being thrown.
					e.BindingManager.AddError(ex, e.BindingDescriptor, this);
				}
			}
			e.IsProcessed = true;
		}

		#region IDirtyDetection members

		private bool _EnableDirtyDetecting = true;

		[DefaultValue(true)]
		public bool EnableDirtyDetection
		{
			get { return _EnableDirtyDetecting; }
			set { _EnableDirtyDetecting = value; }
		}

		private bool _EnableDirtyDetectingForChildren = true;

		[DefaultValue(true)]
		public bool EnableDirtyDetectionForChildren
		{
			get { return _EnableDirtyDetectingForChildren; }
			set { _EnableDirtyDetectingForChildren = value; }
		}

		private DirtyEventHandler dirty;
		public event DirtyEventHandler Dirty
		{
			add { dirty += value; }
			remove { dirty -= value; }
		}

		#endregion

		private void CheckEnabled()
		{
			base.Enabled = enabled && dataEnabled;
		}

		private void WinfraComboBox_ValueChanged(object sender, EventArgs e)
		{
			if (dirty != null) dirty(this, new DirtyEventArgs());
		}
	}
}
