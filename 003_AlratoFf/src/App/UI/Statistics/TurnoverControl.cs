/*
 * Turnover chart view. Its tool strip holds the chart type, the from and to years and the drafts
 * toggle, and each change is forwarded to the TurnoverController. The controller reads the choices
 * back through FromYear, ToYear, IncludeDrafts and ChartType. Both Draw methods fill a new
 * DataTable with one row per series and the months in columns 1 to 12, summing the entries'
 * amounts per month. They then hand the table to the chart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Statistics;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Statistics
{
    /// <summary>
    /// The turnover per month as a chart: the years from-to compared (net or gross), or the net,
    /// VAT and gross amounts of one year; drafts on request. The tool strip's print buttons go to
    /// the controller, which prints the chart through the chart report.
    /// </summary>
    public class TurnoverControl : ControlBase, ITurnoverView
    {
        private ToolStrip toolStrip;
        private ToolStripComboBox chartType;
        private ToolStripLabel toYearLabel;
        private ToolStripComboBox fromYear;
        private ToolStripComboBox toYear;
        private ToolStripButton includeDrafts;
        private TurnoverChart chart;

        /// <summary>
        /// A choice of the chart type list: the key the controller reads and the caption shown.
        /// </summary>
        private class ChartTypeItem
        {
            /// <summary>
            /// The key is what ChartType returns. ToString gives the caption, which is what the
            /// combo box displays.
            /// </summary>
            public string Key;
            public string Caption;

            public override string ToString()
            {
                return Caption;
            }
        }

        public TurnoverControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new TurnoverController(this);
        }

        public new TurnoverController Controller
        {
            get { return (TurnoverController) base.Controller; }
        }

        #endregion

        #region ITurnoverView

        public int FromYear
        {
            // The year lists hold boxed ints, and the unboxing cast requires an item to be
            // selected.
            get { return (int) fromYear.SelectedItem; }
        }

        public int ToYear
        {
            get { return (int) toYear.SelectedItem; }
        }

        public bool IncludeDrafts
        {
            get { return includeDrafts.Checked; }
        }

        public string ChartType
        {
            get { return ((ChartTypeItem) chartType.SelectedItem).Key; }
        }

        /// <summary>
        /// One series per year, each entry's amount in the month of its date.
        /// </summary>
        public void DrawCompareYearsChart(IList<ITurnoverEntry> entries, bool gross, int fromYear, int toYear)
        {
            // Rows are added in year order, so year Y is row Y - fromYear. For example, with 2022
            // to 2024 a March 2023 entry goes to row 1, column 3. Entries outside the range are
            // skipped. When fromYear is greater than toYear, there are no rows and every entry is
            // skipped.
            DataTable table = TurnoverChart.CreateData();
            for (int year = fromYear; year <= toYear; year++)
                AddSeries(table, year.ToString(CultureInfo.CurrentCulture));
            foreach (ITurnoverEntry entry in entries)
                if (entry.Date.Year >= fromYear && entry.Date.Year <= toYear)
                    Add(table.Rows[entry.Date.Year - fromYear], entry.Date.Month, gross ? entry.TurnoverGross : entry.TurnoverNet);
            chart.Data = table;
        }

        /// <summary>
        /// The net amount, the VAT and the gross amount of each month of the year.
        /// </summary>
        public void DrawDetailedTurnoverChart(IList<ITurnoverEntry> entries, int year)
        {
            // Entries of other years are ignored, and several entries in one month add up.
            DataTable table = TurnoverChart.CreateData();
            DataRow net = AddSeries(table, Strings.VatMode_Net);
            DataRow vat = AddSeries(table, "VAT");
            DataRow gross = AddSeries(table, Strings.VatMode_Gross);
            foreach (ITurnoverEntry entry in entries)
                if (entry.Date.Year == year)
                {
                    Add(net, entry.Date.Month, entry.TurnoverNet);
                    Add(vat, entry.Date.Month, entry.TurnoverVat);
                    Add(gross, entry.Date.Month, entry.TurnoverGross);
                }
            chart.Data = table;
        }

        /// <summary>
        /// Only the to-year list and its label are hidden; ToYear still reads the hidden list.
        /// </summary>
        public void SetToYearVisible(bool visible)
        {
            toYearLabel.Visible = visible;
            toYear.Visible = visible;
        }

        public Metafile GetChartAsMetafile(int width, int height)
        {
            return chart.GetMetafile(width, height);
        }

        public void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed)
        {
            chart.FormatString = formatString;
        }

        #endregion

        /// <summary>
        /// A button of the tool strip whose click goes to the controller by its key.
        /// </summary>
        private void AddTool(string key, string caption)
        {
            // The key becomes the button's Name and is what OnToolClick receives, here
            // "PrintPreview" or "Print".
            var button = new ToolStripButton(caption) { Name = key };
            button.Click += (s, e) => Controller.OnToolClick(key);
            toolStrip.Items.Add(button);
        }

        private static DataRow AddSeries(DataTable table, string name)
        {
            // Month m is written to the column at index m. Starting every month at 0m keeps the
            // decimal cast in Add valid.
            DataRow row = table.NewRow();
            row["Series"] = name;
            for (int month = 1; month <= 12; month++)
                row[month] = 0m;
            table.Rows.Add(row);
            return row;
        }

        private static void Add(DataRow row, int month, decimal amount)
        {
            // Adds to the month's running total. The cell must hold a decimal, which AddSeries
            // ensures.
            row[month] = (decimal) row[month] + amount;
        }

        /// <summary>
        /// A year list of the last fifteen years and this one, the year given chosen.
        /// </summary>
        private static ToolStripComboBox CreateYearList(string name, int year)
        {
            // Lists sixteen years, newest first; in 2025, for example, 2025 down to 2010. The
            // given year is selected by value.
            var list = new ToolStripComboBox(name);
            list.DropDownStyle = ComboBoxStyle.DropDownList;
            list.AutoSize = false;
            list.Width = 70;
            for (int y = DateTime.Today.Year; y >= DateTime.Today.Year - 15; y--)
                list.Items.Add(y);
            list.SelectedItem = year;
            return list;
        }

        /// <summary>
        /// The year lists default to last year and this year. The chart type's first item is
        /// selected before any handler is attached, so these initial choices do not reach the
        /// controller. The chart is added before the tool strip, so the strip takes the top edge.
        /// </summary>
        private void InitializeComponent()
        {
            int thisYear = DateTime.Today.Year;
            this.toolStrip = new ToolStrip();
            this.chartType = new ToolStripComboBox();
            this.fromYear = CreateYearList("fromYear", thisYear - 1);
            this.toYear = CreateYearList("toYear", thisYear);
            this.toYearLabel = new ToolStripLabel("To");
            this.includeDrafts = new ToolStripButton("Include drafts");
            this.chart = new TurnoverChart();

            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            AddTool("PrintPreview", "Print preview");
            AddTool("Print", "Print");
            this.toolStrip.Items.Add(new ToolStripSeparator());
            this.chartType.Name = "chartType";
            this.chartType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.chartType.AutoSize = false;
            this.chartType.Width = 190;
            this.chartType.Items.Add(new ChartTypeItem { Key = "CompareYearsNet", Caption = "Compare years (net)" });
            this.chartType.Items.Add(new ChartTypeItem { Key = "CompareYearsGross", Caption = "Compare years (gross)" });
            this.chartType.Items.Add(new ChartTypeItem { Key = "DetailedTurnover", Caption = "Detailed turnover" });
            this.chartType.SelectedIndex = 0;
            this.toolStrip.Items.Add(this.chartType);
            this.toolStrip.Items.Add(new ToolStripLabel("From"));
            this.toolStrip.Items.Add(this.fromYear);
            this.toolStrip.Items.Add(this.toYearLabel);
            this.toolStrip.Items.Add(this.toYear);
            this.includeDrafts.Name = "includeDrafts";
            this.includeDrafts.CheckOnClick = true;
            this.toolStrip.Items.Add(this.includeDrafts);
            this.chartType.SelectedIndexChanged += (s, e) => Controller.OnChartTypeChanged();
            this.fromYear.SelectedIndexChanged += (s, e) => Controller.OnFromYearChanged();
            this.toYear.SelectedIndexChanged += (s, e) => Controller.OnToYearChanged();
            this.includeDrafts.CheckedChanged += (s, e) => Controller.OnIncludeDraftsChanged();

            this.chart.Name = "chart";
            this.chart.Dock = DockStyle.Fill;
            this.Controls.Add(this.chart);
            this.Controls.Add(this.toolStrip);
            this.Size = new System.Drawing.Size(800, 450);
        }
    }
}
