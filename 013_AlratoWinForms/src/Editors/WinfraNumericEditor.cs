/*
 * Numeric editor for the binding cycle that makes itself read-only when the bound member is not a
 * writable property or its business-object owner can't be changed. On save it writes its value
 * back unless the descriptor is read-only or errors exist. Value is converted to the configured
 * numeric type, with null or zero returned when conversion fails. Value changes raise Dirty, and
 * dirty detection for children is always off.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using DataObjects.NET;
using DataObjects.NET.Security.Permissions;
using DataObjects.NET.UI;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.WinForms.Editors
{
	public class WinfraNumericEditor : UltraNumericEditor, IBindableControl, IDirtyDetection
	{
		private bool dataReadOnly;
		private bool readOnly;

		public WinfraNumericEditor()
		{
			ValueChanged += WinfraNumericEditor_ValueChanged;
			PropertyChanged += WinfraNumericEditor_PropertyChanged;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DBValue
		{
			// A null value is reported as DBNull.Value.
			get { return Value ?? DBNull.Value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool DataReadOnly
		{
			get { return dataReadOnly; }
			set
			{
				dataReadOnly = value;
				CheckReadOnly();
			}
		}

		[DefaultValue(false)]
		public new bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				readOnly = value;
				CheckReadOnly();
			}
		}

		public void OnDataBinding(object sender, BindingEventArgs e)
		{
			var dObj = e.BindingDescriptor.PropertyOwner as DataObject;
			if (e.BindingManager.Stage == BindingStage.BeforePushValues)
			{
			    var p = e.BindingDescriptor.MemberInfo as PropertyInfo;
				// Fields and properties without a setter give false here, which makes the editor
				// read-only.
				var canChange = p!= null && p.CanWrite;
				DataReadOnly =
					!canChange 
					|| (dObj != null
				    && (!dObj.IsAllowed(ChangePermission.Value)
						|| dObj.Session.IsReadOnly)
					);
				Value = e.BindingDescriptor.PropertyValue;
			}
			// This step checks the descriptor's ReadOnly, not the editor's read-only flags.
			if (e.BindingManager.Stage == BindingStage.BeforeSaveChanges
				&& e.BindingManager.GetErrors(e.Control).Length == 0 && !e.BindingDescriptor.ReadOnly)
			{
				e.BindingDescriptor.PropertyValue = Value;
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EnableDirtyDetectionForChildren
		{
			get { return false; }
		}

		private DirtyEventHandler dirty;
		public event DirtyEventHandler Dirty
		{
			add { dirty += value; }
			remove { dirty -= value; }
		}

	    void WinfraNumericEditor_PropertyChanged(object sender, Infragistics.Win.PropertyChangedEventArgs e)
	    {
	    }

	    #endregion

		private void CheckReadOnly()
		{
			base.ReadOnly = readOnly || dataReadOnly;
		}

		private void WinfraNumericEditor_ValueChanged(object sender, EventArgs e)
		{
			if (dirty != null) dirty(this, new DirtyEventArgs());
		}

		public new object Value
		{
			get
			{
				// Convert returns 0 for a null base value, so the fallback runs only when
				// conversion throws, for example on a non-numeric value; a Nullable editor then
				// gives null and others 0. ToInt32 rounds to even, so 2.5 becomes 2 and 3.5
				// becomes 4.
				switch (NumericType)
				{
					case NumericType.Decimal:
						try
						{
							return Convert.ToDecimal(base.Value);
						}
						catch
						{
							return Nullable ? (decimal?) null : 0;
						}
					case NumericType.Double:
						try
						{
							return Convert.ToDouble(base.Value);
						}
						catch
						{
							return Nullable ? (double?) null : 0;
						}
					case NumericType.Integer:
						try
						{
							return Convert.ToInt32(base.Value);
						}
						catch
						{
							return Nullable ? (int?) null : 0;
						}
					default:
						return base.Value;
				}
			}
			set { base.Value = value; }
		}
	}
}
