/*
 * Date editor that stores DateTime.MinValue and non-dates as empty and offers variants of its
 * value for database use and as end-of-day bounds. Its mask comes from a custom mask if set,
 * otherwise from whether time is shown: fixed by ShowTime or, with AutoShowTime, only for values
 * with a non-midnight time. Entering edit mode widens the mask to allow time, and UpdateMask
 * narrows it again after binding, after editing and on unfocused value changes. Bound values go
 * through GetProperty/SetProperty for business-object owners, and edits raise Dirty.
 */
using System;
using System.ComponentModel;
using DataObjects.NET;
using DataObjects.NET.Security.Permissions;
using DataObjects.NET.UI;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.WinForms.Editors
{
	public class WinfraDateTimeEditor : UltraDateTimeEditor, IBindableControl, IDirtyDetection
	{
		private bool _ShowTime;
		private bool _AutoShowTime = true;
		/// <summary>
		/// Holds a custom mask that UpdateMask uses instead of the built-in ones; empty means none,
		/// and setting it does not reapply the mask.
		/// </summary>
		public new string MaskInput
		{
			get
			{
				return _MaskInput;
			}
			set
			{
				_MaskInput = value;
			}
		}

		public object DBValue
		{
			get
			{
				if (Value == null)
					return DBNull.Value;

				return Value;
			}
		}

		/// <summary>
		/// Midnight values move to the last second of that day, so day D at 00:00:00 becomes day D
		/// at 23:59:59 and works as an inclusive upper bound.
		/// </summary>
		public object DBValueFixed
		{
			get
			{
				if (Value == null)
					return DBNull.Value;

				if (this.DateTime.TimeOfDay.Ticks == 0)
					return this.DateTime.AddDays(1).AddSeconds(-1);
				else
					return this.DateTime;
			}
		}

		/// <summary>
		/// The editor's MinDate is reported as DateTime.MinValue, so the lower limit reads as no
		/// date.
		/// </summary>
		public DateTime DateTimeBase111
		{
			get
			{
				if (this.DateTime == this.MinDate)
				{
					return DateTime.MinValue;
				}
				else
				{
					return this.DateTime;
				}
			}
		}
		public DateTime DateTimeFixedBase111
		{
			get
			{
				if (this.DateTime == this.MinDate)
				{
					return DateTime.MinValue;
				}
				else
				{
					return this.DateTimeFixed;
				}
			}
		}

		/// <summary>
		/// With no value it returns DateTime unchanged instead of moving it to the end of the day.
		/// </summary>
		public DateTime DateTimeFixed
		{
			get
			{
				if (Value == null)
					return this.DateTime;

				if (this.DateTime.TimeOfDay.Ticks == 0)
					return this.DateTime.AddDays(1).AddSeconds(-1);
				else
					return this.DateTime;
			}
		}

		public object ValueFixed
		{
			get
			{
				if (Value == null)
					return null;

				if (this.DateTime.TimeOfDay.Ticks == 0)
					return this.DateTime.AddDays(1).AddSeconds(-1);
				else
					return this.DateTime;
			}
		}

		[DefaultValue(true), Description("True overrides ShowTime")]
		public bool AutoShowTime
		{
			get { return _AutoShowTime; }
			set
			{
				_AutoShowTime = value;
				UpdateMask();
			}
		}

		[DefaultValue(false), Description("Can be overriden by AutoShowTime (if AutoShowTime is true)")]
		public bool ShowTime
		{
			get { return _ShowTime; }
			set
			{
				_ShowTime = value;
				UpdateMask();
			}
		}

		/// <summary>
		/// In auto mode time is shown only when the value has a non-zero time of day; an empty
		/// value shows no time.
		/// </summary>
		private bool ShowTimeEvaluated
		{
			get
			{
				if (_AutoShowTime)
				{
					if (Value != null)
						return ((DateTime) Value).TimeOfDay.Ticks != 0;
					else return false;
				}
				else return _ShowTime;
			}
		}
		
		public new object Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				// The mask is refreshed only while the control is not focused.
				base.Value = value is DateTime && (DateTime) value != DateTime.MinValue ? value : null;
				if (!Focused) UpdateMask();
			}
		}

		private bool dataReadOnly;
		private bool readOnly;

		public bool DataReadOnly
		{
			get { return dataReadOnly; }
			set
			{
				dataReadOnly = value;
				CheckReadOnly();
			}
		}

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
			if (e.BindingManager.Stage == BindingStage.BeforePushValues)
			{
				if (e.BindingDescriptor.PropertyOwner is DataObject)
				{
					var dObj = e.BindingDescriptor.PropertyOwner as DataObject;
					DataReadOnly = dObj != null;
				  if (dObj == null) return;
				  // Read-only when change permission is missing or the session is read-only.
				  DataReadOnly = !dObj.IsAllowed(ChangePermission.Value) || dObj.Session.IsReadOnly;
				  Value = dObj.GetProperty(e.BindingDescriptor.PropertyName);
				}
				else Value = e.BindingDescriptor.PropertyValue;
			}
			// Nothing is saved when either read-only flag is set or the control has binding
			// errors.
			if (e.BindingManager.Stage == BindingStage.BeforeSaveChanges && !ReadOnly && !DataReadOnly
				&& (e.BindingManager.GetErrors(e.Control)).Length == 0)
			{
				if (e.BindingDescriptor.PropertyOwner is DataObject)
				{
					var dObj = e.BindingDescriptor.PropertyOwner as DataObject;
          if (dObj == null) return;
          dObj.SetProperty(e.BindingDescriptor.PropertyName, Value);
				}
				else e.BindingDescriptor.PropertyValue = Value;
			}
			// Runs at every binding stage so the mask follows the loaded value.
			UpdateMask();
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

		protected void UpdateMask()
		{
			// A custom mask takes priority over the built-in date and date-time masks.
			if (_MaskInput != "")
			{
				base.MaskInput = _MaskInput;
				return;
			}
			if (!ShowTimeEvaluated)
				base.MaskInput = "dd.mm.yyyy";
			else base.MaskInput = "dd.mm.yyyy hh:mm";
		}

		private string _MaskInput = "";

		protected override void OnBeforeEnterEditMode(CancelEventArgs args)
		{
			// In auto mode a custom mask gets hh:mm appended; otherwise ShowTime or auto mode
			// switches to the built-in date-time mask.
			if (_MaskInput != "" && _AutoShowTime)
			{
				base.MaskInput = _MaskInput + " hh:mm";
			}
			else if (_ShowTime || _AutoShowTime)
				base.MaskInput = "dd.mm.yyyy hh:mm";

			base.OnBeforeEnterEditMode(args);
		}

		protected override void OnAfterEnterEditMode(EventArgs args)
		{
			base.OnAfterEnterEditMode(args);
			// Selects all text on entry so typing replaces the whole date.
			if (Value is DateTime)
			{
				Editor.SelectionStart = 0;
				Editor.SelectionLength = Editor.CurrentEditText.Length;
			}
		}

		protected override void OnBeforeExitEditMode(BeforeExitEditModeEventArgs args)
		{
			// A blank time part is removed and the date alone is parsed, so leaving the time empty
			// gives a midnight value.
			if (Editor.CurrentEditText.EndsWith(" __:__"))
			{
				var editor = Editor as DateTimeEditor;
				string v = editor.CurrentEditText.Replace(" __:__", "");
				object val = editor.ValueToDataValue(v, editor.ElementBeingEdited);
				if (val is DateTime)
					editor.Value = (DateTime) val;
			}

			base.OnBeforeExitEditMode(args);
		}

		protected override void OnValueChanged(EventArgs args)
		{
			base.OnValueChanged(args);
			// Only changes made in edit mode count as dirty; loading a bound value outside edit
			// mode does not.
			if (IsInEditMode && dirty != null) dirty(this, new DirtyEventArgs());
		}

		protected override void OnAfterExitEditMode(EventArgs args)
		{
			base.OnAfterExitEditMode(args);
			UpdateMask();
		}

		#region CheckReadOnly

		private void CheckReadOnly()
		{
			base.ReadOnly = readOnly || dataReadOnly;
		}

		#endregion
	}
}
