/*
 * Edits the VAT codes of a country in a grid, with rates entered in percent and passed to the
 * VatCodesController as fractions when a new row becomes a code.
 */
using System;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The VAT codes of the company's country: names and rates (in percent) edited in the grid, a
    /// new code in its last row, Delete removes the chosen one.
    /// </summary>
    public class VatCodesControl : GridControlBase, IVatCodesView
    {
        public VatCodesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new VatCodesController(this);
        }

        public new VatCodesController Controller
        {
            get { return (VatCodesController) base.Controller; }
        }

        #endregion

        #region IVatCodesView

        public VatCode SelectedVatCode
        {
            get { return SelectedObject as VatCode; }
        }

        public void LoadVatCodes(string query)
        {
            dataSource.SelectCommand = query;
        }

        #endregion

        protected override void OnToolClick(string key)
        {
            if (SelectedVatCode != null)
                Controller.OnToolClick(key);
        }

        /// <summary>
        /// A new row becomes a VatCode through Controller.CreateNew with its name and its rate
        /// divided by 100, so 19 gives 0.19; an empty or DBNull rate gives 0. The rate column shows
        /// at most two decimals.
        /// </summary>
        private void InitializeComponent()
        {
            AddTool("Delete", "Delete");
            SetColumns(typeof(VatCode), new[] { "Name", "RatePercent" }, new[] { "Name", "Rate %" });
            grid.Columns["RatePercent"].DefaultCellStyle.Format = "0.##";
            dataSource.CreateDataObject += (s, e) =>
            {
                object rate = e.DataRow.GetCellValue("RatePercent", true);
                e.DataObject = Controller.CreateNew(Convert.ToString(e.DataRow.GetCellValue("Name", true)),
                    rate == null || rate == DBNull.Value ? 0m : Convert.ToDecimal(rate) / 100);
            };
            this.Size = new System.Drawing.Size(260, 200);
        }
    }
}
