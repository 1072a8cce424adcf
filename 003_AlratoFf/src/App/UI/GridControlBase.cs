using System;
using System.Windows.Forms;
using Alrato.WinForms.Data;
using Alrato.WinForms.Editors;
using DataObject = DataObjects.NET.DataObject;

namespace Alrato.Ff.App.UI
{
    /// <summary>
    /// Base of the list views that edit persistent objects in a grid: a WinfraGrid over a
    /// WinfraDataSource of one object type and its fields (cells are saved when the row is left, the
    /// last row adds an object), with a tool strip whose clicks go to OnToolClick by the item's name.
    /// </summary>
    public class GridControlBase : ControlBase
    {
        protected ToolStrip toolStrip;
        protected WinfraGrid grid;
        protected WinfraDataSource dataSource;

        public GridControlBase()
        {
            this.toolStrip = new ToolStrip();
            this.grid = new WinfraGrid();
            this.dataSource = new WinfraDataSource();
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.ItemClicked += (s, e) => OnToolClick(e.ClickedItem.Name);
            this.grid.Name = "grid";
            this.grid.Dock = DockStyle.Fill;
            this.grid.AllowUserToResizeRows = false;
            this.grid.RowHeadersWidth = 24;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.toolStrip);
        }

        /// <summary>
        /// Shows objectType's fields (captions after them, in order) as the grid's columns.
        /// </summary>
        protected void SetColumns(Type objectType, string[] fields, string[] captions)
        {
            dataSource.WinfraBand.ObjectType = objectType;
            dataSource.WinfraBand.Fields.Add("ID");
            dataSource.WinfraBand.Fields.AddRange(fields);
            dataSource.Rebuild();
            grid.DataSource = dataSource;
            grid.Columns["ID"].Visible = false;
            for (int i = 0; i < fields.Length; i++)
                grid.Columns[fields[i]].HeaderText = captions[i];
        }

        protected ToolStripButton AddTool(string key, string caption)
        {
            var button = new ToolStripButton(caption) { Name = key };
            toolStrip.Items.Add(button);
            return button;
        }

        protected virtual void OnToolClick(string key)
        {
        }

        /// <summary>
        /// The object of the active row, null on the add row.
        /// </summary>
        protected DataObject SelectedObject
        {
            get { return grid.SelectedObject; }
        }
    }
}
