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
        /// The digits after the decimal point that the currency's format string always shows
        /// ("#,##0.00##" gives 2).
        /// </summary>
        public void SetFormat(string formatString)
        {
            int point = formatString == null ? -1 : formatString.LastIndexOf('.');
            int places = 0;
            while (point >= 0 && point + places + 1 < formatString.Length && formatString[point + places + 1] == '0')
                places++;
            setting++;
            try
            {
                DecimalPlaces = places;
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
