/*
 * Edits units in a grid with Code and Name columns and no add-row. A new unit is made from the
 * code typed below the grid, through the controller inside a transaction. The controller sets the
 * Delete tool's state through DeleteEnabled and is told about tool clicks and about each change of
 * the active unit.
 */
using System;
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using DataObjects.NET;
using Infragistics.Win.UltraWinGrid;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company's units: names edited in the grid, a new unit from the code typed below it,
    /// Delete while allowed.
    /// </summary>
    public class UnitListControl : GridControlBase, IUnitListView
    {
        private ToolStripButton deleteButton;
        private FlowLayoutPanel addPanel;
        private TextBox code;
        private Button add;
        /// <summary>
        /// The unit last reported to the controller, so that moving between cells of the same row
        /// sends nothing.
        /// </summary>
        private Unit active;

        public UnitListControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new UnitListController(this);
        }

        public new UnitListController Controller
        {
            get { return (UnitListController) base.Controller; }
        }

        #endregion

        #region IUnitListView

        public void LoadUnitList(DataObjectCollection<Unit> collection)
        {
            // Rebuilds the grid's data objects from the collection's session and IDs.
            dataSource.DataObjects = new QueryResult(collection.Session, collection.GetIDs());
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
            var unit = SelectedObject as Unit;
            // SelectedObject as Unit gives null when no unit row is current, and that null is
            // reported once like any other change.
            if (unit == active)
                return;
            active = unit;
            Controller.OnListActivated(unit);
        }

        private void add_Click(object sender, EventArgs e)
        {
            // The code is trimmed and blank input is ignored; the box is cleared only when the
            // transaction succeeds, so after a failed create the typed code stays for correction.
            string text = code.Text.Trim();
            if (text.Length == 0)
                return;
            if (Controller.TryExecTransactionally(() => Controller.CreateNew(text)))
                code.Text = string.Empty;
        }

        /// <summary>
        /// AllowAddNew is off, so new units come only through the Add button.
        /// </summary>
        private void InitializeComponent()
        {
            this.addPanel = new FlowLayoutPanel();
            this.code = new TextBox();
            this.add = new Button();
            this.deleteButton = AddTool("Delete", "Delete");
            SetColumns(typeof(Unit), new[] { "Code", "Name" }, new[] { "Code", "Name" });
            grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.grid.CurrentCellChanged += grid_CurrentCellChanged;
            this.code.Name = "code";
            this.code.Width = 100;
            this.add.Name = "add";
            this.add.Text = "Add";
            this.add.AutoSize = true;
            this.add.Click += add_Click;
            this.addPanel.Dock = DockStyle.Bottom;
            this.addPanel.AutoSize = true;
            this.addPanel.Controls.Add(new Label { Text = "Code", AutoSize = true, Margin = new Padding(3, 7, 3, 0) });
            this.addPanel.Controls.Add(this.code);
            this.addPanel.Controls.Add(this.add);
            this.Controls.Add(this.addPanel);
            this.Size = new System.Drawing.Size(300, 240);
        }
    }
}
