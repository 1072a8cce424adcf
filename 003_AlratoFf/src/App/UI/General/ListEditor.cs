/*
 * A generic list editor: a grid that shows some properties of persistent objects, one row per
 * object, with Add and Delete on a tool strip. The owner sets the columns with AddColumn, gives
 * the objects with Load, and supplies CreateNew and Write. Every change goes through Write. The
 * grid is rebuilt from the objects after an add or delete, and a cell that fails to save goes back
 * to the object's value.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DataObject = DataObjects.NET.DataObject;

namespace Alrato.Ff.App.UI.General
{
    /// <summary>
    /// A grid of persistent objects (one row each, a column per property) with Add and Delete, for the small
    /// lists of a company or customer. Edits are written to the object through Write, which runs
    /// them in a transaction.
    /// </summary>
    public class ListEditor : UserControl
    {
        private ToolStrip toolStrip;
        private ToolStripButton addButton;
        private ToolStripButton deleteButton;
        private DataGridView grid;
        /// <summary>
        /// Source of the rows, kept so Reload can rebuild the grid after each change.
        /// </summary>
        private IEnumerable objects;
        /// <summary>
        /// Runs parallel to the grid columns: the property of column i is properties[i].
        /// </summary>
        private string[] properties = new string[0];

        public ListEditor()
        {
            InitializeComponent();
        }

        /// <summary>Makes a new object in the list (Add).</summary>
        public Func<object> CreateNew { get; set; }

        /// <summary>Runs a change of the objects in a transaction; false when it failed.</summary>
        public Func<Action, bool> Write { get; set; }

        public DataGridView Grid
        {
            get { return grid; }
        }

        public void AddColumn(string header, string property)
        {
            // The property name doubles as the column name.
            grid.Columns.Add(property, header);
            // The array is rebuilt one longer rather than grown in place, so it always has exactly
            // one entry per column.
            var list = new System.Collections.Generic.List<string>(properties);
            list.Add(property);
            properties = list.ToArray();
        }

        /// <summary>
        /// Shows the objects; null shows none and disables the list.
        /// </summary>
        public void Load(IEnumerable list)
        {
            objects = list;
            Reload();
        }

        public void Reload()
        {
            // All rows are cleared and rebuilt; each row's Tag holds its object, which Delete and
            // CellEndEdit use to find it again.
            grid.Rows.Clear();
            Enabled = objects != null;
            if (objects == null)
                return;
            foreach (object o in objects)
            {
                int index = grid.Rows.Add();
                DataGridViewRow row = grid.Rows[index];
                row.Tag = o;
                for (int i = 0; i < properties.Length; i++)
                    row.Cells[i].Value = ((DataObject) o).GetProperty(properties[i]);
            }
            // Delete is on only while there is a row to delete; with a null list the method
            // returns before reaching this, and the whole control is disabled instead.
            deleteButton.Enabled = grid.Rows.Count > 0;
        }

        /// <summary>
        /// Tall enough for the tool strip, the column headers and the rows, at least three.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Room for at least three rows. For example, with a tool strip of 25, headers of 23,
            // two rows of 22 and the floor of three rows: 25 + 23 + 3 × 22 + 2 = 116.
            int rows = Math.Max(grid.Rows.Count, 3);
            return new Size(Width, toolStrip.Height + grid.ColumnHeadersHeight + rows * grid.RowTemplate.Height + 2);
        }

        private void Add()
        {
            object created = null;
            // The object is created inside Write, so a failed transaction gives no row. created is
            // filled by the delegate and is used only after Write has succeeded.
            if (!Write(delegate { created = CreateNew(); }))
                return;
            Reload();
            // The new row is found by its object, and editing starts in its first cell.
            foreach (DataGridViewRow row in grid.Rows)
                if (row.Tag == created)
                {
                    grid.CurrentCell = row.Cells[0];
                    grid.BeginEdit(true);
                }
        }

        private void Delete()
        {
            DataGridViewRow row = grid.CurrentRow;
            if (row == null)
                return;
            var o = (DataObject) row.Tag;
            // The grid is rebuilt whether or not the removal worked, so the rows always match the
            // objects.
            Write(delegate { o.Remove(); });
            Reload();
        }

        private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var o = (DataObject) grid.Rows[e.RowIndex].Tag;
            string property = properties[e.ColumnIndex];
            // Every value is written as a string, and an empty cell becomes an empty string.
            string value = Convert.ToString(grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            if (!Write(delegate { o.SetProperty(property, value); }))
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = o.GetProperty(property);
        }

        /// <summary>
        /// Adding and deleting rows goes only through the buttons, so each change passes through
        /// Write. The grid is added before the tool strip, so the strip docks at the top and the
        /// grid fills the space below.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.addButton = new ToolStripButton();
            this.deleteButton = new ToolStripButton();
            this.grid = new DataGridView();
            ((System.ComponentModel.ISupportInitialize) this.grid).BeginInit();
            this.SuspendLayout();
            this.addButton.Name = "Add";
            this.addButton.Text = "Add";
            this.addButton.Click += delegate { Add(); };
            this.deleteButton.Name = "Delete";
            this.deleteButton.Text = "Delete";
            this.deleteButton.Click += delegate { Delete(); };
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.addButton, this.deleteButton });
            this.grid.Dock = DockStyle.Fill;
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.RowHeadersVisible = false;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.BackgroundColor = SystemColors.Window;
            this.grid.CellEndEdit += new DataGridViewCellEventHandler(this.grid_CellEndEdit);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.toolStrip);
            this.Size = new Size(400, 150);
            this.AutoSize = true;
            ((System.ComponentModel.ISupportInitialize) this.grid).EndInit();
            this.ResumeLayout(false);
        }
    }
}
