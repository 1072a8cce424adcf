// Stands for PerpetuumSoft.Framework.Text.TextFormat: a value format that report data paths can name
// ({document.GrossTotal:money} where the variable money holds a TextFormat).
using System;
using System.Globalization;

namespace PerpetuumSoft.Framework.Text
{
	public enum TextFormatStyle
	{
		General,
		Number,
		Currency,
		Date
	}

	public class TextFormat
	{
		public TextFormatStyle FormatStyle { get; set; }

		/// <summary>
		/// A .NET format string for the value (for Currency e.g. "#,##0.00 \€").
		/// </summary>
		public string FormatMask { get; set; }

		public string Format(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			var formattable = value as IFormattable;
			if (formattable == null)
			{
				return value.ToString();
			}
			string mask = FormatMask;
			if (string.IsNullOrEmpty(mask))
			{
				switch (FormatStyle)
				{
					case TextFormatStyle.Number:
						mask = "N2";
						break;
					case TextFormatStyle.Currency:
						mask = "C";
						break;
					case TextFormatStyle.Date:
						mask = "d";
						break;
				}
			}
			return formattable.ToString(mask, CultureInfo.CurrentCulture);
		}
	}
}
