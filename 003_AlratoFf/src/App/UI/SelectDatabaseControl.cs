using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;

namespace Alrato.Ff.App.UI
{
    /// <summary>
    /// Chooses the database to start on: an existing one to open, or a new one to create.
    /// </summary>
    public class SelectDatabaseControl : ControlBase, ISelectDatabaseView
    {
        private RadioButton openRadio;
        private TextBox locateBox;
        private Button browseOpenButton;
        private RadioButton createRadio;
        private TextBox createBox;
        private Button browseCreateButton;
        private Button okButton;
        private Button cancelButton;

        public SelectDatabaseControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SelectDatabaseController(this);
        }

        public new SelectDatabaseController Controller
        {
            get { return (SelectDatabaseController) base.Controller; }
        }

        #endregion

        #region ISelectDatabaseView

        public string LocatePath
        {
            get { return locateBox.Text; }
            set { locateBox.Text = value; }
        }

        public string CreatePath
        {
            get { return createBox.Text; }
            set { createBox.Text = value; }
        }

        public bool IsLocatingDatabase
        {
            get { return openRadio.Checked; }
        }

        #endregion

        /// <summary>
        /// Opening is offered first when there is a database to open.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // With no path to open, create is preselected. Checking it unchecks openRadio, since
            // both sit in the same container.
            if (string.IsNullOrEmpty(LocatePath))
                createRadio.Checked = true;
            // Needed even when open stays checked: openRadio was checked before its CheckedChanged
            // handler was attached, so the boxes were never disabled.
            UpdateEnabled();
            // FindForm is null while the control sits on no form. Otherwise Enter runs OK and
            // Escape runs Cancel.
            Form form = FindForm();
            if (form != null)
            {
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;
            }
        }

        private void UpdateEnabled()
        {
            // Only the path box and Browse button of the chosen option can be used.
            locateBox.Enabled = browseOpenButton.Enabled = openRadio.Checked;
            createBox.Enabled = browseCreateButton.Enabled = createRadio.Checked;
        }

        private void InitializeComponent()
        {
            this.openRadio = new RadioButton();
            this.locateBox = new TextBox();
            this.browseOpenButton = new Button();
            this.createRadio = new RadioButton();
            this.createBox = new TextBox();
            this.browseCreateButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            var layout = new TableLayoutPanel();
            var buttons = new FlowLayoutPanel();
            this.SuspendLayout();

            this.openRadio.Text = "Open an existing database";
            this.openRadio.AutoSize = true;
            this.openRadio.Checked = true;
            this.openRadio.CheckedChanged += delegate { UpdateEnabled(); };
            this.createRadio.Text = "Create a new database";
            this.createRadio.AutoSize = true;
            this.createRadio.CheckedChanged += delegate { UpdateEnabled(); };
            this.locateBox.Dock = DockStyle.Fill;
            this.locateBox.Name = "locateBox";
            this.createBox.Dock = DockStyle.Fill;
            this.createBox.Name = "createBox";
            this.browseOpenButton.Text = "Browse...";
            this.browseOpenButton.Click += delegate { Controller.OnBrowseOpen(); };
            this.browseCreateButton.Text = "Browse...";
            this.browseCreateButton.Click += delegate { Controller.OnBrowseCreate(); };
            this.okButton.Text = "OK";
            this.okButton.Click += delegate { Controller.OnOk(); };
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += delegate { Controller.CloseForm(); };

            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Fill;
            buttons.Controls.Add(this.cancelButton);
            buttons.Controls.Add(this.okButton);

            layout.Dock = DockStyle.Fill;
            layout.Padding = new Padding(10);
            layout.ColumnCount = 2;
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.Controls.Add(this.openRadio, 0, 0);
            layout.SetColumnSpan(this.openRadio, 2);
            layout.Controls.Add(this.locateBox, 0, 1);
            layout.Controls.Add(this.browseOpenButton, 1, 1);
            layout.Controls.Add(this.createRadio, 0, 2);
            layout.SetColumnSpan(this.createRadio, 2);
            layout.Controls.Add(this.createBox, 0, 3);
            layout.Controls.Add(this.browseCreateButton, 1, 3);
            layout.Controls.Add(buttons, 0, 4);
            layout.SetColumnSpan(buttons, 2);

            this.Controls.Add(layout);
            this.Size = new Size(520, 170);
            this.Name = "SelectDatabaseControl";
            this.ResumeLayout(false);
        }
    }
}
