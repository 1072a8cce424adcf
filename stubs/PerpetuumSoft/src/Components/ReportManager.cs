// Stands for PerpetuumSoft.Reporting.Components.ReportManager: holds the named data sources that
// report data paths start from, the report slots it renders, and the events that supply report
// parameters and sub-report templates.
using System;
using System.Collections;
using System.Collections.Generic;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Components
{
	public class ReportManager : IDisposable
	{
		public ReportManager()
		{
			DataSources = new DataSourceCollection();
			Reports = new ReportSlotCollection(this);
		}

		public DataSourceCollection DataSources { get; private set; }

		public ReportSlotCollection Reports { get; private set; }

		/// <summary>
		/// Raised at the start of each render with the template's parameters; handlers may add
		/// parameters or change their values.
		/// </summary>
		public event EventHandler<GetReportParameterEventArgs> GetReportParameter;

		/// <summary>
		/// Raised for a sub-report placed by template name; a handler sets the template.
		/// </summary>
		public event EventHandler<ResolveSubReportEventArgs> ResolveSubReport;

		internal void OnGetReportParameter(GetReportParameterEventArgs args)
		{
			var handler = GetReportParameter;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		internal Document OnResolveSubReport(string templateName)
		{
			var args = new ResolveSubReportEventArgs(templateName);
			var handler = ResolveSubReport;
			if (handler != null)
			{
				handler(this, args);
			}
			return args.Template;
		}

		public void Dispose()
		{
			DataSources.Clear();
			Reports.Clear();
			GetReportParameter = null;
			ResolveSubReport = null;
		}
	}

	/// <summary>
	/// Data sources by name.
	/// </summary>
	public class DataSourceCollection : IEnumerable<KeyValuePair<string, object>>
	{
		private readonly Dictionary<string, object> sources = new Dictionary<string, object>(StringComparer.Ordinal);

		public void Add(string name, object value)
		{
			sources.Add(name, value);
		}

		public bool TryGetValue(string name, out object value)
		{
			return sources.TryGetValue(name, out value);
		}

		internal void Clear()
		{
			sources.Clear();
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return sources.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// The slots of a report manager; a slot added here renders with the manager's data sources.
	/// </summary>
	public class ReportSlotCollection : IEnumerable<InlineReportSlot>
	{
		private readonly List<InlineReportSlot> slots = new List<InlineReportSlot>();
		private readonly ReportManager manager;

		internal ReportSlotCollection(ReportManager manager)
		{
			this.manager = manager;
		}

		public int Count
		{
			get { return slots.Count; }
		}

		public void Add(InlineReportSlot slot)
		{
			slot.Manager = manager;
			slots.Add(slot);
		}

		internal void Clear()
		{
			foreach (InlineReportSlot slot in slots)
			{
				slot.Manager = null;
			}
			slots.Clear();
		}

		public IEnumerator<InlineReportSlot> GetEnumerator()
		{
			return slots.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Parameters of the report being rendered.
	/// </summary>
	public class GetReportParameterEventArgs : EventArgs
	{
		public GetReportParameterEventArgs(ParameterCollection parameters)
		{
			Parameters = parameters;
		}

		public ParameterCollection Parameters { get; private set; }
	}

	/// <summary>
	/// Asks for the template of a sub-report by name.
	/// </summary>
	public class ResolveSubReportEventArgs : EventArgs
	{
		public ResolveSubReportEventArgs(string templateName)
		{
			TemplateName = templateName;
		}

		public string TemplateName { get; private set; }

		public Document Template { get; set; }
	}
}
