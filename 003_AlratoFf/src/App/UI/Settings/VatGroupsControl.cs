/*
 * Shows VAT groups in a grid with one Name column, whose rows come from the query that
 * LoadVatGroups sets as the data source's select command. A row typed into the grid becomes a
 * group through Controller.CreateNew with the row's Name cell. The Delete tool reaches the
 * controller only while a VatGroup is selected.
 */
using System;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The VAT groups of the company's country: names edited in the grid, a new one in its last
    /// row, Delete removes the chosen one.
    /// </summary>
    public class VatGroupsControl : GridControlBase, IVatGroupsView
    {
        public VatGroupsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new VatGroupsController(this);
        }

        public new VatGroupsController Controller
        {
            get { return (VatGroupsController) base.Controller; }
        }

        #endregion

        #region IVatGroupsView

        public VatGroup SelectedVatGroup
        {
            get { return SelectedObject as VatGroup; }
        }

        public void LoadVatGroups(string query)
        {
            dataSource.SelectCommand = query;
        }

        #endregion

        /// <summary>
        /// A tool click with no selection, or with a selection that is not a VatGroup, is dropped
        /// here, so this path never calls the controller without a group.
        /// </summary>
        protected override void OnToolClick(string key)
        {
            if (SelectedVatGroup != null)
                Controller.OnToolClick(key);
        }

        /// <summary>
        /// The CreateDataObject handler turns the Name cell into text with Convert.ToString before
        /// the controller builds the group.
        /// </summary>
        private void InitializeComponent()
        {
            AddTool("Delete", "Delete");
            SetColumns(typeof(VatGroup), new[] { "Name" }, new[] { "Name" });
            dataSource.CreateDataObject += (s, e) =>
                e.DataObject = Controller.CreateNew(Convert.ToString(e.DataRow.GetCellValue("Name", true)));
            this.Size = new System.Drawing.Size(220, 200);
        }
    }
}
