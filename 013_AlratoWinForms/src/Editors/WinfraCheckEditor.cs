/*
 * Check box editor that takes part in the binding cycle: before values are pushed it reads the
 * bound bool and disables itself when the bound business object can't be changed, and before
 * saving it writes Checked back. Its effective enabled state combines a caller-set flag and a
 * data-derived flag, so neither overrides the other. Each check-state change raises Dirty.
 */
using System;
using System.ComponentModel;
using DataObjects.NET;
using DataObjects.NET.Security.Permissions;
using DataObjects.NET.UI;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.WinForms.Editors
{
	public class WinfraCheckEditor : UltraCheckEditor, IBindableControl, IDirtyDetection
	{
		private bool dataEnabled = true;
		private bool enabled = true;

		public WinfraCheckEditor()
		{
			AfterCheckStateChanged+=WinfraCheckBox_AfterCheckStateChanged;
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
				var dObj = e.BindingDescriptor.PropertyOwner as DataObject;
				// Owners that are not business objects stay editable; business objects need change
				// permission and a session that is not read-only.
				DataEnabled = dObj == null || dObj.IsAllowed(ChangePermission.Value) && !dObj.Session.IsReadOnly;
      	// Unboxing requires the bound value to be a non-null bool.
      	Checked = (bool)e.BindingDescriptor.PropertyValue;
			}
			// Writes back only while data editing is allowed and the binding manager reports no
			// errors for this control.
			if (e.BindingManager.Stage == BindingStage.BeforeSaveChanges && DataEnabled
				&& e.BindingManager.GetErrors(e.Control).Length == 0)
			{
				e.BindingDescriptor.PropertyValue = Checked;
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
			// Either flag being false disables the control.
			base.Enabled = enabled && dataEnabled;
		}

		private void WinfraCheckBox_AfterCheckStateChanged(object sender, EventArgs e)
		{
			if (dirty != null) dirty(this, new DirtyEventArgs());
		}
	}
}
