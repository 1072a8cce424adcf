// Stand-in for Infragistics.Excel, written from the exports in 006 (ControlControllerBase and the customer,
// product and journal controllers): a workbook of worksheets with rows, cells, column widths, cell formats,
// merged regions and print options, kept in memory and written on Save as an Excel 97-2003 file (.xls)
// through NPOI's HSSF.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Infragistics.Excel
{
	/// <summary>
	/// Infragistics also offers the Excel 2007 formats. This stub knows only the 97-2003 one, and
	/// Save writes an HSSF workbook whatever format was given.
	/// </summary>
	public enum WorkbookFormat
	{
		Excel97To2003
	}

	public enum ExcelDefaultableBoolean
	{
		Default,
		True,
		False
	}

	/// <summary>
	/// Infragistics also has values such as General, Fill and Justify. Here Default leaves the
	/// alignment to the row's format, or to Excel when neither sets one.
	/// </summary>
	public enum HorizontalCellAlignment
	{
		Default,
		Left,
		Center,
		Right
	}

	public enum Orientation
	{
		Default,
		Portrait,
		Landscape
	}

	/// <summary>
	/// Infragistics names many paper sizes. This stub has only A4 besides Default, and Default
	/// leaves the sheet's paper size as NPOI creates it.
	/// </summary>
	public enum PaperSize
	{
		Default,
		A4
	}

	public class Workbook
	{
		private readonly WorkbookFormat format;
		private readonly WorksheetCollection worksheets = new WorksheetCollection();

		public Workbook(WorkbookFormat format)
		{
			this.format = format;
		}

		public WorksheetCollection Worksheets
		{
			get { return worksheets; }
		}

		public void Save(string fileName)
		{
			HSSFWorkbook book = new HSSFWorkbook();
			Writer writer = new Writer(book);
			foreach (Worksheet sheet in worksheets)
				sheet.WriteTo(book.CreateSheet(sheet.Name), writer);
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				book.Write(stream);
		}
	}

	public class WorksheetCollection : System.Collections.ObjectModel.Collection<Worksheet>
	{
		public Worksheet Add(string name)
		{
			Worksheet sheet = new Worksheet(name);
			Add(sheet);
			return sheet;
		}
	}

	public class PrintOptions
	{
		public PaperSize PaperSize { get; set; }
		public Orientation Orientation { get; set; }
	}

	public class Worksheet
	{
		private readonly string name;
		private readonly PrintOptions printOptions = new PrintOptions();
		private readonly WorksheetColumnCollection columns = new WorksheetColumnCollection();
		private readonly WorksheetRowCollection rows = new WorksheetRowCollection();
		private readonly WorksheetMergedCellsRegionCollection mergedCellsRegions = new WorksheetMergedCellsRegionCollection();

		internal Worksheet(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public PrintOptions PrintOptions
		{
			get { return printOptions; }
		}

		/// <summary>
		/// Width of columns without their own, in 1/256 of a character (0: Excel's default).
		/// </summary>
		public int DefaultColumnWidth { get; set; }

		public WorksheetColumnCollection Columns
		{
			get { return columns; }
		}

		public WorksheetRowCollection Rows
		{
			get { return rows; }
		}

		public WorksheetMergedCellsRegionCollection MergedCellsRegions
		{
			get { return mergedCellsRegions; }
		}

		internal void WriteTo(ISheet sheet, Writer writer)
		{
			if (printOptions.PaperSize == PaperSize.A4)
				sheet.PrintSetup.PaperSize = 9; // A4 in the file format's paper size codes
			if (printOptions.Orientation != Orientation.Default)
				sheet.PrintSetup.Landscape = printOptions.Orientation == Orientation.Landscape;
			if (DefaultColumnWidth > 0)
				sheet.DefaultColumnWidth = Math.Max(1, DefaultColumnWidth / 256);
			foreach (KeyValuePair<int, WorksheetColumn> column in columns.Items)
				if (column.Value.Width > 0)
					sheet.SetColumnWidth(column.Key, column.Value.Width);
			foreach (KeyValuePair<int, WorksheetRow> row in rows.Items)
				row.Value.WriteTo(sheet.CreateRow(row.Key), writer);
			foreach (WorksheetMergedCellsRegion region in mergedCellsRegions)
			{
				WorksheetRow row;
				region.WriteTo(sheet, writer, rows.Items.TryGetValue(region.FirstRow, out row) ? row.CellFormat : null);
			}
		}
	}

	public class WorksheetColumn
	{
		/// <summary>
		/// Width in 1/256 of a character.
		/// </summary>
		public int Width { get; set; }
	}

	public class WorksheetColumnCollection
	{
		internal readonly SortedDictionary<int, WorksheetColumn> Items = new SortedDictionary<int, WorksheetColumn>();

		public WorksheetColumn this[int index]
		{
			get
			{
				WorksheetColumn column;
				if (!Items.TryGetValue(index, out column))
					Items[index] = column = new WorksheetColumn();
				return column;
			}
		}
	}

	public class WorksheetRowCollection
	{
		internal readonly SortedDictionary<int, WorksheetRow> Items = new SortedDictionary<int, WorksheetRow>();

		public WorksheetRow this[int index]
		{
			get
			{
				WorksheetRow row;
				if (!Items.TryGetValue(index, out row))
					Items[index] = row = new WorksheetRow();
				return row;
			}
		}
	}

	public class WorksheetFont
	{
		public ExcelDefaultableBoolean Bold { get; set; }
	}

	/// <summary>
	/// Format of a cell, a row (for all its cells) or a merged region.
	/// </summary>
	public class WorksheetCellFormat
	{
		private readonly WorksheetFont font = new WorksheetFont();

		public WorksheetFont Font
		{
			get { return font; }
		}

		/// <summary>
		/// Excel number format such as "#,##0.00".
		/// </summary>
		public string FormatString { get; set; }

		public HorizontalCellAlignment Alignment { get; set; }
	}

	public class WorksheetRow
	{
		private readonly WorksheetCellFormat cellFormat = new WorksheetCellFormat();
		private readonly WorksheetCellCollection cells = new WorksheetCellCollection();

		public WorksheetCellFormat CellFormat
		{
			get { return cellFormat; }
		}

		public WorksheetCellCollection Cells
		{
			get { return cells; }
		}

		internal void WriteTo(IRow row, Writer writer)
		{
			foreach (KeyValuePair<int, WorksheetCell> cell in cells.Items)
				writer.Write(row.CreateCell(cell.Key), cell.Value.Value, cell.Value.CellFormat, cellFormat);
		}
	}

	public class WorksheetCellCollection
	{
		internal readonly SortedDictionary<int, WorksheetCell> Items = new SortedDictionary<int, WorksheetCell>();

		public WorksheetCell this[int index]
		{
			get
			{
				WorksheetCell cell;
				if (!Items.TryGetValue(index, out cell))
					Items[index] = cell = new WorksheetCell();
				return cell;
			}
		}
	}

	public class WorksheetCell
	{
		private readonly WorksheetCellFormat cellFormat = new WorksheetCellFormat();

		/// <summary>
		/// Text, number, date, bool or null (an empty cell).
		/// </summary>
		public object Value { get; set; }

		public WorksheetCellFormat CellFormat
		{
			get { return cellFormat; }
		}
	}

	public class WorksheetMergedCellsRegion
	{
		private readonly int firstRow;
		private readonly int firstColumn;
		private readonly int lastRow;
		private readonly int lastColumn;
		private readonly WorksheetCellFormat cellFormat = new WorksheetCellFormat();

		internal WorksheetMergedCellsRegion(int firstRow, int firstColumn, int lastRow, int lastColumn)
		{
			this.firstRow = firstRow;
			this.firstColumn = firstColumn;
			this.lastRow = lastRow;
			this.lastColumn = lastColumn;
		}

		/// <summary>
		/// Value of the region, written into its top left cell.
		/// </summary>
		public object Value { get; set; }

		public WorksheetCellFormat CellFormat
		{
			get { return cellFormat; }
		}

		internal int FirstRow
		{
			get { return firstRow; }
		}

		internal void WriteTo(ISheet sheet, Writer writer, WorksheetCellFormat rowFormat)
		{
			IRow row = sheet.GetRow(firstRow) ?? sheet.CreateRow(firstRow);
			ICell cell = row.GetCell(firstColumn) ?? row.CreateCell(firstColumn);
			writer.Write(cell, Value, cellFormat, rowFormat);
			sheet.AddMergedRegion(new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn));
		}
	}

	public class WorksheetMergedCellsRegionCollection : System.Collections.ObjectModel.Collection<WorksheetMergedCellsRegion>
	{
		public WorksheetMergedCellsRegion Add(int firstRow, int firstColumn, int lastRow, int lastColumn)
		{
			WorksheetMergedCellsRegion region = new WorksheetMergedCellsRegion(firstRow, firstColumn, lastRow, lastColumn);
			Add(region);
			return region;
		}
	}

	/// <summary>
	/// Writes values into NPOI cells, sharing one cell style per distinct format (a workbook holds few).
	/// </summary>
	internal class Writer
	{
		private readonly HSSFWorkbook book;
		private readonly Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
		private IFont boldFont;

		public Writer(HSSFWorkbook book)
		{
			this.book = book;
		}

		public void Write(ICell cell, object value, WorksheetCellFormat format, WorksheetCellFormat rowFormat)
		{
			bool bold = format.Font.Bold == ExcelDefaultableBoolean.True
				|| (format.Font.Bold == ExcelDefaultableBoolean.Default && rowFormat != null && rowFormat.Font.Bold == ExcelDefaultableBoolean.True);
			string formatString = format.FormatString ?? (rowFormat == null ? null : rowFormat.FormatString);
			HorizontalCellAlignment alignment = format.Alignment != HorizontalCellAlignment.Default || rowFormat == null ? format.Alignment : rowFormat.Alignment;

			if (value is DateTime && formatString == null)
				formatString = "dd.mm.yyyy";
			if (value == null || value == DBNull.Value)
				cell.SetCellType(CellType.Blank);
			else if (value is DateTime)
				cell.SetCellValue((DateTime)value);
			else if (value is bool)
				cell.SetCellValue((bool)value);
			else if (value is decimal || value is double || value is float || value is int || value is long || value is short || value is byte
				|| value is uint || value is ulong || value is ushort || value is sbyte)
				cell.SetCellValue(Convert.ToDouble(value));
			else
				cell.SetCellValue(value.ToString());

			if (bold || formatString != null || alignment != HorizontalCellAlignment.Default)
				cell.CellStyle = Style(bold, formatString, alignment);
		}

		private ICellStyle Style(bool bold, string formatString, HorizontalCellAlignment alignment)
		{
			string key = bold + "|" + formatString + "|" + alignment;
			ICellStyle style;
			if (styles.TryGetValue(key, out style)) return style;
			style = book.CreateCellStyle();
			if (bold)
			{
				if (boldFont == null)
				{
					boldFont = book.CreateFont();
					boldFont.IsBold = true;
				}
				style.SetFont(boldFont);
			}
			if (formatString != null)
				style.DataFormat = book.CreateDataFormat().GetFormat(formatString);
			if (alignment == HorizontalCellAlignment.Left) style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
			else if (alignment == HorizontalCellAlignment.Center) style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
			else if (alignment == HorizontalCellAlignment.Right) style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;
			styles[key] = style;
			return style;
		}
	}
}
