/*
 * Shows VAT zones in a grid with one Name column, fed by the query that LoadVatZones sets as the
 * data source's select command. A new row is turned into a zone by Controller.CreateNew from its
 * Name cell. Delete is passed to the controller only while the selection is a VatZone.
 */
using System;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The VAT zones of the company's country: names edited in the grid, a new one in its last
    /// row, Delete removes the chosen one.
    /// </summary>
    public class VatZonesControl : GridControlBase, IVatZonesView
    {
        public VatZonesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new VatZonesController(this);
        }

        public new VatZonesController Controller
        {
            get { return (VatZonesController) base.Controller; }
        }

        #endregion

        #region IVatZonesView

        public VatZone SelectedVatZone
        {
            get { return SelectedObject as VatZone; }
        }

        public void LoadVatZones(string query)
        {
            dataSource.SelectCommand = query;
        }

        #endregion

        /// <summary>
        /// Clicks are ignored when no VatZone is selected, so the controller only gets a key while
        /// a zone is chosen.
        /// </summary>
        protected override void OnToolClick(string key)
        {
            if (SelectedVatZone != null)
                Controller.OnToolClick(key);
        }

        /// <summary>
        /// The row's Name cell goes through Convert.ToString before the controller creates the
        /// zone.
        /// </summary>
        private void InitializeComponent()
        {
            AddTool("Delete", "Delete");
            SetColumns(typeof(VatZone), new[] { "Name" }, new[] { "Name" });
            dataSource.CreateDataObject += (s, e) =>
                e.DataObject = Controller.CreateNew(Convert.ToString(e.DataRow.GetCellValue("Name", true)));
            this.Size = new System.Drawing.Size(220, 200);
        }
    }
}
