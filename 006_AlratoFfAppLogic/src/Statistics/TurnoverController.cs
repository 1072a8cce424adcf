/*
 * Drives the turnover chart view. When the view becomes visible, or the chart type, year range or
 * draft filter changes, it queries turnover entries for the current company profile inside a
 * transaction. It then passes them to the view's drawing method for the selected chart type.
 * Toolbar keys print or preview a report built from the chart image, with a header matching the
 * chart type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Windows.Forms;
using DataObjects.NET;
using static DataObjects.NET.Session;
using Alrato.Data;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;
using PerpetuumSoft.Reporting.DOM;
using DrawingImage=System.Drawing.Image;

namespace Alrato.Ff.App.Logic.Statistics {
	public class TurnoverController : ControlControllerBase {
		public TurnoverController(ITurnoverView view)
			: base(view) {
		}

		public ITurnoverView View {
			get { return (ITurnoverView) base.View; }
		}

		/// <summary>
		/// Refreshes only while visible, so a hidden view triggers no query.
		/// </summary>
		public override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);

			if (View.Visible) {
				Refresh();
			}
		}

		private void Refresh() {
			ExecTransactionally(delegate {
				CompanyProfile profile = Context.CompanyProfile;

				// Filters by profile ID, with -1 standing in when there is no profile. Status must
				// be at least Draft when drafts are included and at least Real otherwise. The date
				// range includes its start and excludes its end.
				Query query = Session.CreateQuery("Select ITurnoverEntry Where {CompanyProfile} = " + (profile != null ? "" + profile.ID : "-1") + " And {Status} >= " + (View.IncludeDrafts ? (int) InvoiceStatus.Draft : (int) InvoiceStatus.Real) + " And {Date} >= @fromDate And {Date} < @toDate");
				query.Parameters.Add("@fromDate", DbType.Date).Value = new DateTime(View.FromYear, 1, 1);
				QueryParameter p = query.Parameters.Add("@toDate", DbType.Date);

				// Only the end date depends on the chart. For years Y1 to Y2, the comparison
				// charts query from January 1 of Y1 up to, but excluding, January 1 of Y2+1, while
				// the detailed chart covers Y1 alone. Any other chart type runs no query and draws
				// nothing.
				switch (View.ChartType) {
					case "CompareYearsNet":
					case "CompareYearsGross":
						p.Value = new DateTime(View.ToYear + 1, 1, 1);
						View.DrawCompareYearsChart(Execute(query), View.ChartType == "CompareYearsGross", View.FromYear, View.ToYear);
						break;

					case "DetailedTurnover":
						p.Value = new DateTime(View.FromYear + 1, 1, 1);
						View.DrawDetailedTurnoverChart(Execute(query), View.FromYear);
						break;
				}
			});
		}

		private static List<ITurnoverEntry> Execute(Query query) {
			return new List<ITurnoverEntry>(Utils.CastEnumerable<ITurnoverEntry>(query.Execute()));
		}

		/// <summary>
		/// The to-year selector appears only for the two year-comparison charts.
		/// </summary>
		public void OnChartTypeChanged() {
			string cht = View.ChartType;
			View.SetToYearVisible(cht == "CompareYearsNet" || cht == "CompareYearsGross");

			Refresh();
		}

		public void OnIncludeDraftsChanged() {
			Refresh();
		}

		public void OnToYearChanged() {
			Refresh();
		}

		public void OnFromYearChanged() {
			Refresh();
		}

		public void OnToolClick(string key) {
			PrinterSettings ps;

			switch (key) {
				case "PrintPreview":
					ShellController.ShowPrintPreview(RenderReport());
					break;

				case "Print":
					// Prints only when the dialog is confirmed.
					if (ShellController.ShowPrintDialog(out ps)) {
						ReportingUtils.PrintDocument(RenderReport(), ps);
					}
					break;
			}
		}

		private PerpetuumSoft.Reporting.DOM.Document RenderReport() {
			string header1 = string.Empty;
			// An unrecognised chart type leaves the first header empty.
			switch (View.ChartType) {
				case "CompareYearsNet":
					header1 = string.Format(Properties.Resources.ReportHeader_CompareYearsNet, View.FromYear, View.ToYear);
					break;

				case "CompareYearsGross":
					header1 = string.Format(Properties.Resources.ReportHeader_CompareYearsGross, View.FromYear, View.ToYear);
					break;

				case "DetailedTurnover":
					header1 = string.Format(Properties.Resources.ReportHeader_DetailedTurnover, View.FromYear, View.ToYear);
					break;
			}

			const string header2 = "";

			// The report embeds the current chart, rendered as a metafile at a fixed size, plus
			// the company profile and both headers.
			return Session.GetService<ReportingService>().RenderChartReport(ReportingService.TemplateSource.GetReportTemplate(string.Empty, "ChartReport"), Context.CompanyProfile, header1, header2, View.GetChartAsMetafile(1000, 596));
		}
	}
}
