/*
 * Shows a bound property's value as label text and, at the validation stage, writes that text back
 * to the property. OnDataBinding reads or sets the property by name when its owner is a persistent
 * object, and uses the descriptor's own value otherwise.
 */
using System;
using System.ComponentModel;
using DataObjects.NET;
using DataObjects.NET.UI;
using Infragistics.Win.Misc;
using Alrato.WinForms.Data;
using Alrato.Data.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.WinForms.Editors
{
	public class WinfraLabel : UltraLabel, IBindableControl
	{
		public WinfraLabel()
		{
			this.Text = "";
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DBValue
		{
			get
			{
				object result;
				result = this.Value;
				if (result == null)
				{
					result = System.DBNull.Value;
				}
				return result;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get
			{
				return this.Text;
			}
			set
			{
				// Any value is shown as its text form; null is passed on as is.
				this.Text = value == null ? null : value.ToString();
			}
		}

		public void OnDataBinding(object sender, BindingEventArgs e)
		{

			if (e.BindingManager.Stage == BindingStage.PrepareData)
			{
				if (e.BindingDescriptor.PropertyOwner is DataObject)
				{
					var owner = e.BindingDescriptor.PropertyOwner as DataObject;
					// PrepareData loads the value; any non-null value is shown through its
					// ToString form.
					this.Value = owner == null ? null : owner.GetProperty(e.BindingDescriptor.PropertyName);
				}
				else
				{
					this.Value = e.BindingDescriptor.PropertyValue;
				}

			}

			// Write-back is skipped while the binding manager reports errors for this control. The
			// value written is the text form, because Value returns Text: a number 5 is stored as
			// "5".
			if (e.BindingManager.Stage == BindingStage.BeforeValidation
				 && e.BindingManager.GetErrors(e.Control).Length == 0)
			{
				if (e.BindingDescriptor.PropertyOwner is DataObject)
				{
					var owner = e.BindingDescriptor.PropertyOwner as DataObject;
					if (owner == null) return;

					owner.SetProperty(e.BindingDescriptor.PropertyName, this.Value);
				}
				else
				{
					e.BindingDescriptor.PropertyValue = this.Value;
				}
			}



			// Marked processed after every stage, including stages neither branch handles.
			e.IsProcessed = true;
		}
	}
}
