// Stands for PerpetuumSoft.Reporting.DOM.ReportControl: an item of a report page, placed in
// millimetres, with child controls, a style name and a generate script (style settings that are
// applied to the control when it is generated).
using System;
using System.Collections;
using System.Collections.Generic;

namespace PerpetuumSoft.Reporting.DOM
{
	/// <summary>
	/// Base of every page item. Left, Top, Width and Height are millimetres relative to the parent.
	/// </summary>
	public abstract class ReportControl
	{
		private string generateScript;

		protected ReportControl()
		{
			Controls = new ReportControlCollection(this);
		}

		public string Name { get; set; }

		public double Left { get; set; }

		public double Top { get; set; }

		public double Width { get; set; }

		public double Height { get; set; }

		/// <summary>
		/// Name of a style in the document's style sheet.
		/// </summary>
		public string StyleName { get; set; }

		/// <summary>
		/// Data path expression; the control is left out when it gives false, null, an empty text or
		/// an empty collection. A leading '!' negates it.
		/// </summary>
		public string Visible { get; set; }

		/// <summary>
		/// Style settings ("size: 12; bold: true;") applied over the named style when the control is
		/// generated; {data path} placeholders are filled first. Always ends with ';', so scripts can
		/// be joined with +=.
		/// </summary>
		public string GenerateScript
		{
			get { return generateScript ?? string.Empty; }
			set
			{
				generateScript = value;
				if (!string.IsNullOrEmpty(generateScript) && !generateScript.TrimEnd().EndsWith(";"))
				{
					generateScript = generateScript.TrimEnd() + ";";
				}
			}
		}

		public ReportControl Parent { get; internal set; }

		public ReportControlCollection Controls { get; private set; }

		/// <summary>
		/// The direct child of that name, or null.
		/// </summary>
		public ReportControl ControlByName(string name)
		{
			foreach (ReportControl control in Controls)
			{
				if (string.Equals(control.Name, name, StringComparison.Ordinal))
				{
					return control;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Child controls of a control, in drawing order.
	/// </summary>
	public class ReportControlCollection : IEnumerable<ReportControl>
	{
		private readonly List<ReportControl> controls = new List<ReportControl>();
		private readonly ReportControl owner;

		internal ReportControlCollection(ReportControl owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return controls.Count; }
		}

		public ReportControl this[int index]
		{
			get { return controls[index]; }
		}

		public void Add(ReportControl control)
		{
			control.Parent = owner;
			controls.Add(control);
		}

		public IEnumerator<ReportControl> GetEnumerator()
		{
			return controls.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
