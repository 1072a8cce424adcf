/*
 * Stores four invoices dated in the previous year, one of them cancelled, in a new database. It
 * then points the program's DataContext at that database and shows the turnover control in a
 * window. The test picks the year and the last chart type in the control's toolbar and reads the
 * chart's first data row. That row must hold the monthly sums without the cancelled invoice.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.UI.Statistics;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Statistics
{
	/// <summary>
	/// The turnover chart (TurnoverControl with its TurnoverController) in a window, on the
	/// program's database with invoices stored by the test.
	/// </summary>
	public class TurnoverTests
	{
		/// <summary>
		/// DoEvents lets the control be created and laid out before the test reads its toolbar and
		/// chart.
		/// </summary>
		static Form Show(Control view)
		{
			var form = new Form { Width = 1000, Height = 600 };
			view.Dock = DockStyle.Fill;
			form.Controls.Add(view);
			form.Show();
			Application.DoEvents();
			return form;
		}

		static T Find<T>(Control root, string name) where T : Control
		{
			// Searches the whole control tree; Single throws unless exactly one control has the
			// name.
			return (T)root.Controls.Find(name, true).Single();
		}

		/// <summary>An invoice of one item at the net amount, dated and set to the status.</summary>
		static void StoreInvoice(FfDatabase db, CompanyProfile profile, Customer customer, DateTime date, decimal net, DocumentStatus status)
		{
			// The whole invoice, with its item and status, is stored in one transaction.
			db.Session.ExecTransactionally(delegate {
				var invoice = (Invoice)db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
				invoice.Customer = customer;
				invoice.Date = date;
				SalesItem item = invoice.AppendNewItem();
				item.Description = "Work";
				item.Quantity = 1;
				item.UnitPrice = net;
				invoice.SetStatus(status);
			});
		}

		[Fact]
		public void TurnoverOfAMonthIsTheSumOfItsInvoicesWithoutCancelledOnes()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Turnover Ltd");
				db.StoreLicense(profile);
				Customer customer = null;
				db.Session.ExecTransactionally(delegate { customer = db.Service<CreationService>().Customer(profile, "Buyer"); });
				int year = DateTime.Today.Year - 1;
				StoreInvoice(db, profile, customer, new DateTime(year, 3, 2), 100m, DocumentStatus.Sent);
				StoreInvoice(db, profile, customer, new DateTime(year, 3, 15), 1000m, DocumentStatus.Cancelled);
				// March sums to 100 + 250 = 350; the cancelled invoice of 1000 is left out. The 31
				// March invoice and the 1 April invoice check the month boundary.
				StoreInvoice(db, profile, customer, new DateTime(year, 3, 31), 250m, DocumentStatus.Sent);
				StoreInvoice(db, profile, customer, new DateTime(year, 4, 1), 40m, DocumentStatus.Sent);

				// This must come before the control is made, since the control reads its data
				// through DataContext.
				ProgramContext.Use(db);
				var view = new TurnoverControl();
				using (Show(view)) {
					ToolStrip tools = view.Controls.OfType<ToolStrip>().Single();
					((ToolStripComboBox)tools.Items["fromYear"]).SelectedItem = year;
					var chartType = (ToolStripComboBox)tools.Items["chartType"];
					// The last chart type must be the detailed turnover chart, which the next line
					// checks.
					chartType.SelectedIndex = chartType.Items.Count - 1;
					Assert.Equal("DetailedTurnover", view.ChartType);
					Application.DoEvents();

					// The row's columns are named by month number as text, so "3" is March.
					DataRow net = Find<TurnoverChart>(view, "chart").Data.Rows[0];
					Assert.Equal(350m, net["3"]);
					Assert.Equal(40m, net["4"]);
				}
			}
		}
	}
}
