using System;
using Alrato.WinForms.Editors;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// An amount field of the document editors: a decimal editor that may be empty, shown in the
    /// document currency's format; ValueChanged only for what the user typed, not for what the view
    /// set (Amount).
    /// </summary>
    public class AmountEditor : WinfraNumericEditor
    {
        private int setting;

        public AmountEditor(string name)
        {
            Name = name;
            NumericType = NumericType.Decimal;
            Nullable = true;
            ThousandsSeparator = true;
        }

        /// <summary>
        /// Raised when the user changed the amount.
        /// </summary>
        public event EventHandler AmountChanged;

        public decimal? Amount
        {
            get { return Value == null ? (decimal?) null : Convert.ToDecimal(Value); }
            set
            {
                setting++;
                try
                {
                    Value = value;
                }
                finally
                {
                    setting--;
                }
            }
        }

        /// <summary>
        /// Digits after the decimal point that the currency's format string gives ("#,##0.00" gives 2).
        /// </summary>
        public void SetFormat(string formatString)
        {
            int point = formatString == null ? -1 : formatString.LastIndexOf('.');
            setting++;
            try
            {
                DecimalPlaces = point < 0 ? 0 : formatString.Length - point - 1;
            }
            finally
            {
                setting--;
            }
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (setting == 0 && AmountChanged != null)
                AmountChanged(this, EventArgs.Empty);
        }
    }
}
