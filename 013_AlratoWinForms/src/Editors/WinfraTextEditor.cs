/*
 * Text box bound to a property. At PrepareData it locks itself when the owner object denies change
 * permission, its session is read-only or the property has no setter, takes its maximum length
 * from the field's LengthAttribute and shows the value as text. At BeforeValidation it converts
 * the text back and stores it. The effective read-only state combines the ReadOnly set on the
 * control with the data-driven DataReadOnly, and every text change raises Dirty.
 */
using System;
using Alrato.WinForms.Editors;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using DataObjects.NET;
using DataObjects.NET.Security;
using DataObjects.NET.Events;
using DataObjects.NET.UI;
using System.Reflection;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;
using DataObject = DataObjects.NET.DataObject;
using Permissions = DataObjects.NET.Security.Permissions;

namespace Alrato.WinForms.Editors
{
	public class WinfraTextEditor : UltraTextEditor, IBindableControl, Alrato.WinForms.IDirtyDetection
	{
		/// <summary>
		/// The two flags are kept apart so the data layer can lock the editor without overwriting
		/// the ReadOnly set on the control. CheckReadOnly ORs them into the base property: ReadOnly
		/// false with DataReadOnly true gives a read-only editor.
		/// </summary>
		private bool dataReadOnly = false;
		private bool readOnly = false;

		public WinfraTextEditor()
		{
			this.TextChanged += new System.EventHandler(this.WinfraTextEditor_TextChanged);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DBValue
		{
			get
			{
				object result;
				result = this.Text;
				if (result == null)
				{
					result = System.DBNull.Value;
				}
				return result;
			}
		}

		public bool DataReadOnly
		{
			get
			{
				return this.dataReadOnly;
			}
			set
			{
				this.dataReadOnly = value;
				this.CheckReadOnly();
			}
		}

		/// <summary>
		/// Hides the base ReadOnly. The getter returns only this control's own flag, not the
		/// combined state.
		/// </summary>
		public new bool ReadOnly
		{
			get
			{
				return this.readOnly;
			}
			set
			{
				this.readOnly = value;
				this.CheckReadOnly();
			}
		}

		public void OnDataBinding(object sender, BindingEventArgs e)
		{
			var owner = e.BindingDescriptor.PropertyOwner as DataObject;
			if (e.BindingManager.Stage == BindingStage.PrepareData)
			{
				// Only an owner that is a persistent object can lock the editor; any other owner
				// leaves DataReadOnly false.
				this.DataReadOnly = owner != null
					&& (!owner.IsAllowed(Permissions.ChangePermission.Value)
					|| owner.Session.IsReadOnly
					|| (e.BindingDescriptor.MemberInfo is PropertyInfo && !((PropertyInfo)e.BindingDescriptor.MemberInfo).CanWrite));

				// MaxLength changes only when the field exists and carries a LengthAttribute;
				// otherwise the earlier limit stays.
				if (owner != null && owner.Type.Fields[e.BindingDescriptor.PropertyName] != null)
				{
					LengthAttribute attr = (LengthAttribute)owner.Type.Fields[e.BindingDescriptor.PropertyName].GetAttribute(typeof(LengthAttribute));

					if (attr != null)
					{
						this.MaxLength = attr.Length;
					}
				}

				if (e.BindingDescriptor.PropertyValue == null)
				{
					this.Text = "";
				}
				else
				{
					this.Text = e.BindingDescriptor.PropertyValue.ToString();
				}
			}

			// Reads base.ReadOnly, which is the combined state, so a locked editor never writes
			// back. Reported errors for the control also skip the write.
			if (e.BindingManager.Stage == BindingStage.BeforeValidation && !base.ReadOnly && e.BindingManager.GetErrors(e.Control).Length == 0)
			{
				if (!(e.BindingDescriptor.MemberInfo is PropertyInfo) || ((PropertyInfo)e.BindingDescriptor.MemberInfo).CanWrite)
				{
					if (e.BindingDescriptor.PropertyType != null)
					{
						// When the property type is known, the text goes through
						// TypedData.ConvertValue for that type; otherwise the raw string is
						// stored.
						e.BindingDescriptor.PropertyValue = TypedData.ConvertValue(this.Text, e.BindingDescriptor.PropertyType);
					}
					else
					{
						e.BindingDescriptor.PropertyValue = this.Text;
					}
				}
			}

			e.IsProcessed = true;
		}


		private bool enableDirtyDetecting = true;
		/// <summary>
		/// Defaults to true
		/// This should be set to false if the control is added in a designer.
		/// If it it is not false, and there is no source for a DataObject, then the control will be marked as dirty,
		/// since it is the datasource that defines dirtyness.
		/// </summary>
		[DefaultValue(true)]
		public bool EnableDirtyDetection
		{
			get
			{
				return this.enableDirtyDetecting;
			}
			set
			{
				enableDirtyDetecting = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EnableDirtyDetectionForChildren
		{
			get
			{
				return false;
			}
		}

		private DirtyEventHandler _Dirty;
		public event DirtyEventHandler Dirty
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				_Dirty += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_Dirty -= value;
			}
		}

		private void CheckReadOnly()
		{
			base.ReadOnly = this.readOnly || this.dataReadOnly;
		}

		private void WinfraTextEditor_TextChanged(object sender, System.EventArgs e)
		{
			// Fires on every text change, including text set at PrepareData, because the handler
			// is attached in the constructor.
			if (_Dirty != null)
			{
				_Dirty(this, new DirtyEventArgs());
			}
		}
	}
}
