/*
 * Shows price lists in a GridControlBase grid, with a combo box below for the list the current
 * price list is based on. When the grid's current row moves to another price list, active is
 * updated, the combo is synced and the PriceListListController hears of it through
 * OnListActivated. A change in the combo sets BasedOn through the controller's
 * TryExecTransactionally, then redraws the grid, or resyncs the combo if that fails. The loading
 * flag keeps the code's own refills and syncs from being taken as a user's choice.
 */
using System;
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using DataObjects.NET;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company's price lists: name and markup edited in the grid, a new list from New or the
    /// grid's last row, the list the chosen one is based on below the grid, Delete while allowed.
    /// </summary>
    public class PriceListListControl : GridControlBase, IPriceListListView
    {
        private ToolStripButton deleteButton;
        private FlowLayoutPanel basedOnPanel;
        private ComboBox basedOn;
        private PriceList active;
        private bool loading;

        public PriceListListControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new PriceListListController(this);
        }

        public new PriceListListController Controller
        {
            get { return (PriceListListController) base.Controller; }
        }

        #endregion

        #region IPriceListListView

        public void LoadPriceListList(DataObjectCollection<PriceList> collection)
        {
            // The grid is given a QueryResult built from the collection's session and IDs, not the
            // collection itself.
            dataSource.DataObjects = new QueryResult(collection.Session, collection.GetIDs());
        }

        public void LoadBasedOnList(DataObjectCollection<PriceList> collection)
        {
            loading = true;
            basedOn.Items.Clear();
            // The empty string stands for no base list; ShowBasedOn picks it when no list is
            // active or the active one has no BasedOn.
            basedOn.Items.Add(string.Empty);
            foreach (PriceList list in collection)
                basedOn.Items.Add(list);
            loading = false;
            // Clear dropped the selection, so the combo is synced to the active list again.
            ShowBasedOn();
        }

        public bool DeleteEnabled
        {
            get { return deleteButton.Enabled; }
            set { deleteButton.Enabled = value; }
        }

        #endregion

        protected override void OnToolClick(string key)
        {
            Controller.OnToolClick(key);
        }

        private void grid_CurrentCellChanged(object sender, EventArgs e)
        {
            var list = SelectedObject as PriceList;
            if (list == active)
                return;
            active = list;
            ShowBasedOn();
            Controller.OnListActivated(list);
        }

        private void ShowBasedOn()
        {
            loading = true;
            basedOn.Enabled = active != null;
            // The cast to object gives the string and PriceList branches a common type.
            basedOn.SelectedItem = active == null || active.BasedOn == null ? (object) string.Empty : active.BasedOn;
            loading = false;
        }

        private void basedOn_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (loading || active == null)
                return;
            // The local copy ties the lambda to the list active now, not to whatever active holds
            // when the lambda runs.
            PriceList list = active;
            var value = basedOn.SelectedItem as PriceList;
            // Picking the empty entry gives null and clears BasedOn; on success the grid is
            // redrawn for its Based on column, and on failure the combo goes back to the value
            // stored.
            if (Controller.TryExecTransactionally(() => list.BasedOn = value))
                grid.Invalidate();
            else
                ShowBasedOn();
        }

        private void InitializeComponent()
        {
            this.basedOnPanel = new FlowLayoutPanel();
            this.basedOn = new ComboBox();
            AddTool("New", "New");
            this.deleteButton = AddTool("Delete", "Delete");
            this.deleteButton.Enabled = false;
            SetColumns(typeof(PriceList), new[] { "Name", "MarkupPercent", "BasedOn" }, new[] { "Name", "Markup %", "Based on" });
            grid.Columns["MarkupPercent"].DefaultCellStyle.Format = "0.##";
            dataSource.CreateDataObject += (s, e) => e.DataObject = Controller.CreateNew();
            this.grid.CurrentCellChanged += grid_CurrentCellChanged;
            this.basedOn.Name = "basedOn";
            this.basedOn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.basedOn.Width = 200;
            this.basedOn.Enabled = false;
            this.basedOn.SelectedIndexChanged += basedOn_SelectedIndexChanged;
            this.basedOnPanel.Dock = DockStyle.Bottom;
            this.basedOnPanel.AutoSize = true;
            this.basedOnPanel.Controls.Add(new Label { Text = "Based on", AutoSize = true, Margin = new Padding(3, 7, 3, 0) });
            this.basedOnPanel.Controls.Add(this.basedOn);
            this.Controls.Add(this.basedOnPanel);
            this.Size = new System.Drawing.Size(360, 240);
        }
    }
}
