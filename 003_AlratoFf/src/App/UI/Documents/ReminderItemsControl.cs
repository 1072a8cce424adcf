/*
 * Lists a reminder's lines in a grid that cannot add, edit or delete rows and shows no toolbar;
 * the controller sets its query and the currency format of the four amount columns.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.Core.Entities;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The lines of a reminder, read-only: each reminded voucher (an overdue invoice or an earlier
    /// reminder) with the day its interest runs from, the days, its claim, interest, fee and total.
    /// </summary>
    public class ReminderItemsControl : GridControlBase, IReminderItemsView
    {
        /// <summary>
        /// Used both for the right alignment set up front and for the currency format set later;
        /// each key must be a column given to SetColumns.
        /// </summary>
        private static readonly string[] amountColumns = { "Claim", "Interest", "Fee", "Total" };

        public ReminderItemsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new ReminderItemsController(this);
        }

        public new ReminderItemsController Controller
        {
            get { return (ReminderItemsController) base.Controller; }
        }

        #endregion

        #region IReminderItemsView

        public void SetSelectCommand(string command)
        {
            // Unlike the document item grid, the query is used as given, with no ordering added.
            dataSource.SelectCommand = command;
        }

        public void SetCurrencyFormat(string formatString, string editMask)
        {
            foreach (string key in amountColumns)
                grid.Columns[key].DefaultCellStyle.Format = formatString;
        }

        #endregion

        /// <summary>
        /// The voucher column gets a fill weight of 200 and the interest start date uses the short
        /// date pattern "d".
        /// </summary>
        private void InitializeComponent()
        {
            SetColumns(typeof(ReminderItem),
                new[] { "AccountEntry.Name", "FirstInterestDay", "InterestDays", "Claim", "Interest", "Fee", "Total" },
                new[] { "Voucher", "Interest from", "Days", "Claim", "Interest", "Fee", "Total" });
            foreach (string key in amountColumns)
                grid.Columns[key].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid.Columns["FirstInterestDay"].DefaultCellStyle.Format = "d";
            grid.Columns["AccountEntry.Name"].FillWeight = 200;
            grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            grid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            grid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            toolStrip.Visible = false;
            this.Size = new System.Drawing.Size(700, 250);
        }
    }
}
