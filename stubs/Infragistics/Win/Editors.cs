// Stand-in for Infragistics.Win.UltraWinEditors, written from the callers in 013 (Winfra* editors) and 003
// (settings panels): text, check, combo, numeric and date editors as thin subclasses of TextBox, CheckBox,
// ComboBox, NumericUpDown and MaskedTextBox that raise the same events.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinEditors
{
	public class UltraTextEditor : TextBox, ISupportInitialize
	{
		public event EventHandler ValueChanged;

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Mono's TextBox sets its own Undo/Cut/Paste ContextMenu, which it shows before a ContextMenuStrip.
		/// </summary>
		protected override void OnContextMenuStripChanged(EventArgs e)
		{
			base.OnContextMenuStripChanged(e);
			if (ContextMenuStrip != null) ContextMenu = null;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class UltraCheckEditor : CheckBox, ISupportInitialize
	{
		private CheckState reported = CheckState.Unchecked;

		public event EventHandler AfterCheckStateChanged;

		protected override void OnCheckedChanged(EventArgs e)
		{
			base.OnCheckedChanged(e);
			ReportCheckState();
		}

		protected override void OnCheckStateChanged(EventArgs e)
		{
			base.OnCheckStateChanged(e);
			ReportCheckState();
		}

		/// <summary>
		/// Raises AfterCheckStateChanged once per new state (Mono raises only CheckedChanged for Checked).
		/// </summary>
		private void ReportCheckState()
		{
			if (CheckState == reported) return;
			reported = CheckState;
			if (AfterCheckStateChanged != null) AfterCheckStateChanged(this, EventArgs.Empty);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	/// <summary>
	/// Drop-down list whose Value is the chosen item (or its ValueMember when bound to a list); a value that
	/// no item has is kept and shown with no item chosen.
	/// </summary>
	public class UltraComboEditor : ComboBox
	{
		private object value;
		private bool selecting;

		public event EventHandler ValueChanged;

		public UltraComboEditor()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public bool ReadOnly { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get { return value; }
			set
			{
				bool changed = !Equals(this.value, value);
				this.value = value;
				SelectItemOfValue();
				if (changed) OnValueChanged(EventArgs.Empty);
			}
		}

		protected virtual void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null) ValueChanged(this, e);
		}

		private object ItemValue(object item)
		{
			return DataSource != null && !string.IsNullOrEmpty(ValueMember) ? FilterItemOnProperty(item, ValueMember) : item;
		}

		private void SelectItemOfValue()
		{
			selecting = true;
			try
			{
				int index = -1;
				for (int i = 0; i < Items.Count && index < 0; i++)
					if (Equals(ItemValue(Items[i]), value))
						index = i;
				SelectedIndex = index;
			}
			finally
			{
				selecting = false;
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (selecting) return;
			if (ReadOnly)
			{
				// A read-only editor goes back to the item of its value.
				SelectItemOfValue();
				return;
			}
			object newValue = SelectedIndex < 0 ? null : ItemValue(SelectedItem);
			if (!Equals(newValue, value))
			{
				value = newValue;
				OnValueChanged(EventArgs.Empty);
			}
		}
	}

	public enum NumericType
	{
		Integer,
		Double,
		Decimal
	}

	/// <summary>
	/// Numeric editor whose Value is an int, double or decimal after NumericType, or DBNull when Nullable and
	/// the text is cleared.
	/// </summary>
	public class UltraNumericEditor : NumericUpDown
	{
		private NumericType numericType = NumericType.Integer;
		private bool nullable;
		private bool isNull;
		private bool raised;

		public event Infragistics.Win.PropertyChangedEventHandler PropertyChanged;

		public UltraNumericEditor()
		{
			Minimum = decimal.MinValue;
			Maximum = decimal.MaxValue;
		}

		public NumericType NumericType
		{
			get { return numericType; }
			set
			{
				numericType = value;
				// Whole numbers have no decimals; decimal and double amounts show two.
				DecimalPlaces = value == NumericType.Integer ? 0 : 2;
				OnPropertyChanged("NumericType");
			}
		}

		public bool Nullable
		{
			get { return nullable; }
			set
			{
				nullable = value;
				OnPropertyChanged("Nullable");
			}
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) PropertyChanged(this, new Infragistics.Win.PropertyChangedEventArgs(propertyName));
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new object Value
		{
			get
			{
				if (isNull) return DBNull.Value;
				decimal v = base.Value;
				switch (numericType)
				{
					case NumericType.Integer: return (int)Math.Round(v);
					case NumericType.Double: return (double)v;
					default: return v;
				}
			}
			set
			{
				if (value == null || value == DBNull.Value)
				{
					if (nullable)
					{
						if (!isNull)
						{
							isNull = true;
							UpdateEditText();
							OnValueChanged(EventArgs.Empty);
						}
						return;
					}
					value = 0m;
				}
				decimal v = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
				bool wasNull = isNull;
				// A value set from code wins over text typed and not yet read.
				UserEdit = false;
				isNull = false;
				if (base.Value != v)
					base.Value = v;
				else if (wasNull)
				{
					UpdateEditText();
					OnValueChanged(EventArgs.Empty);
				}
			}
		}

		protected override void ValidateEditText()
		{
			if (nullable && Text.Trim().Length == 0)
			{
				if (!isNull)
				{
					isNull = true;
					OnValueChanged(EventArgs.Empty);
				}
				return;
			}
			bool wasNull = isNull;
			isNull = false;
			raised = false;
			base.ValidateEditText();
			// A number typed where there was none is a change even when it equals the hidden old number.
			if (wasNull && !raised) OnValueChanged(EventArgs.Empty);
		}

		protected override void OnValueChanged(EventArgs e)
		{
			raised = true;
			base.OnValueChanged(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			// Mono's NumericUpDown takes typed text only when Value is read or Enter is pressed; leaving the
			// editor takes it, as the real control does.
			if (UserEdit) ValidateEditText();
			base.OnLeave(e);
		}

		protected override void UpdateEditText()
		{
			if (isNull)
			{
				ChangingText = true;
				Text = "";
				ChangingText = false;
				UserEdit = false;
			}
			else
			{
				base.UpdateEditText();
				// Text that stays the same raises no TextChanged to clear the flag, and Mono would take the
				// next key typed for its own change; the real control clears it here.
				ChangingText = false;
			}
		}
	}

	/// <summary>
	/// Date editor over a masked text box. Value is a DateTime or null; the text is edited through MaskInput
	/// ("dd.mm.yyyy hh:mm": d, m, y, h stand for digits, "mm" after "hh" for minutes). Focus enters edit mode
	/// and leaving it exits, parsing the text into Value.
	/// </summary>
	public class UltraDateTimeEditor : MaskedTextBox
	{
		private object value;
		private string maskInput = "dd.mm.yyyy";
		private string format = "dd.MM.yyyy";
		private bool isInEditMode;
		private bool rendering;
		private DateTime minDate = DateTimePicker.MinimumDateTime;
		private readonly DateTimeEditor editor;

		public event EventHandler ValueChanged;

		public UltraDateTimeEditor()
		{
			editor = new DateTimeEditor(this);
			TextMaskFormat = MaskFormat.IncludePromptAndLiterals;
			CutCopyMaskFormat = MaskFormat.IncludeLiterals;
			PromptChar = '_';
			ApplyMask();
		}

		public string MaskInput
		{
			get { return maskInput; }
			set
			{
				maskInput = string.IsNullOrEmpty(value) ? "dd.mm.yyyy" : value;
				ApplyMask();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get { return value; }
			set
			{
				object newValue = value is DateTime ? value : null;
				bool changed = !Equals(this.value, newValue);
				this.value = newValue;
				RenderText();
				if (changed) OnValueChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The value as a date; MinDate while there is none.
		/// </summary>
		[Browsable(false)]
		public DateTime DateTime
		{
			get { return value is DateTime ? (DateTime)value : minDate; }
		}

		public DateTime MinDate
		{
			get { return minDate; }
			set { minDate = value; }
		}

		[Browsable(false)]
		public EmbeddableEditorBase Editor
		{
			get { return editor; }
		}

		[Browsable(false)]
		public bool IsInEditMode
		{
			get { return isInEditMode; }
		}

		private void ApplyMask()
		{
			StringBuilder mask = new StringBuilder();
			StringBuilder fmt = new StringBuilder();
			bool timePart = false;
			foreach (char c in maskInput)
			{
				char l = char.ToLowerInvariant(c);
				if (l == 'h') timePart = true;
				if (l == 'd' || l == 'm' || l == 'y' || l == 'h' || l == 's')
				{
					mask.Append('0');
					fmt.Append(l == 'm' && !timePart ? 'M' : l == 'h' ? 'H' : l);
				}
				else
				{
					mask.Append('\\').Append(c);
					fmt.Append(c);
				}
			}
			format = fmt.ToString();
			rendering = true;
			try
			{
				Mask = mask.ToString();
			}
			finally
			{
				rendering = false;
			}
			RenderText();
		}

		private void RenderText()
		{
			rendering = true;
			try
			{
				Text = value is DateTime ? ((DateTime)value).ToString(format, CultureInfo.InvariantCulture) : "";
			}
			finally
			{
				rendering = false;
			}
		}

		/// <summary>
		/// Reads a date from text in the mask's layout, or from its leading date part alone; null when there
		/// are no digits, and the text itself when it is no date.
		/// </summary>
		internal object ParseText(string text)
		{
			// Prompts and the separators of parts left blank go: "01.02.2021 __:__" reads as "01.02.2021".
			string trimmed = text.Replace(PromptChar.ToString(), " ").Trim().TrimEnd(' ', '.', ':', '/', '-');
			bool digits = false;
			foreach (char c in trimmed)
				digits |= char.IsDigit(c);
			if (!digits) return null;
			DateTime result;
			string dateFormat = format.Split(' ')[0];
			if (DateTime.TryParseExact(trimmed, new[] { format, dateFormat }, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
				return result;
			return text;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (rendering || !isInEditMode || !MaskCompleted) return;
			// A complete date typed in edit mode becomes the value at once.
			object parsed = ParseText(Text);
			if (parsed is DateTime && !Equals(parsed, value))
			{
				value = parsed;
				OnValueChanged(EventArgs.Empty);
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			if (isInEditMode || ReadOnly) return;
			CancelEventArgs args = new CancelEventArgs();
			OnBeforeEnterEditMode(args);
			if (args.Cancel) return;
			isInEditMode = true;
			OnAfterEnterEditMode(EventArgs.Empty);
		}

		protected override void OnLeave(EventArgs e)
		{
			if (isInEditMode)
			{
				BeforeExitEditModeEventArgs args = new BeforeExitEditModeEventArgs();
				OnBeforeExitEditMode(args);
				if (!args.Cancel)
				{
					// The typed text becomes the value while still in edit mode (it is the user's change);
					// text that is no date gives way to the value it had.
					object parsed = ParseText(Text);
					if (parsed is string) RenderText();
					else Value = parsed;
					isInEditMode = false;
					OnAfterExitEditMode(EventArgs.Empty);
				}
			}
			base.OnLeave(e);
		}

		protected virtual void OnBeforeEnterEditMode(CancelEventArgs e)
		{
		}

		protected virtual void OnAfterEnterEditMode(EventArgs e)
		{
		}

		protected virtual void OnBeforeExitEditMode(BeforeExitEditModeEventArgs e)
		{
		}

		protected virtual void OnAfterExitEditMode(EventArgs e)
		{
		}

		protected virtual void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null) ValueChanged(this, e);
		}
	}
}

namespace Infragistics.Win
{
	/// <summary>
	/// The date editor inside an UltraDateTimeEditor: reads typed text as a date and sets the value.
	/// </summary>
	public class DateTimeEditor : EmbeddableEditorBase
	{
		private readonly UltraWinEditors.UltraDateTimeEditor control;

		internal DateTimeEditor(UltraWinEditors.UltraDateTimeEditor control)
			: base(control)
		{
			this.control = control;
		}

		public object Value
		{
			get { return control.Value; }
			set { control.Value = value; }
		}

		/// <summary>
		/// The element being edited, or null outside edit mode.
		/// </summary>
		public UIElement ElementBeingEdited
		{
			get { return control.IsInEditMode ? new UIElement(null, control) : null; }
		}

		/// <summary>
		/// The date the text stands for, null for empty text, or the text itself when it is no date.
		/// </summary>
		public object ValueToDataValue(string text, UIElement element)
		{
			return control.ParseText(text ?? "");
		}
	}
}
