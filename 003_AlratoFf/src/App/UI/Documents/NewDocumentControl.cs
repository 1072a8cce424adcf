/*
 * Lets the user pick a number series for a new document. The controller loads the series, filtered
 * to those allowed for the given usage, and may preselect one. OK stays disabled until a series is
 * selected, a double click acts as OK only while it is enabled, and OK or Cancel goes to the
 * NewDocumentController.
 */
using System;
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The window that starts a new document: the number series that may be used for its kind, the
    /// default one chosen; OK hands the chosen series to the controller.
    /// </summary>
    public class NewDocumentControl : ControlBase, INewDocumentView
    {
        private Label caption;
        private ListBox numberSeries;
        private FlowLayoutPanel buttons;
        private Button ok;
        private Button cancel;

        public NewDocumentControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new NewDocumentController(this);
        }

        public new NewDocumentController Controller
        {
            get { return (NewDocumentController) base.Controller; }
        }

        #endregion

        #region INewDocumentView

        public void LoadNumberSeries(DataObjectCollection<NumberSeries> collection, NumberSeriesType usage)
        {
            // Emptied first so repeated loads replace the list; only series allowing the usage are
            // added.
            numberSeries.Items.Clear();
            foreach (NumberSeries series in collection)
                if (series.AllowUsage(usage))
                    numberSeries.Items.Add(series);
        }

        public void SetCaption(string caption)
        {
            this.caption.Text = caption;
            // Before the control is placed on a form only the label shows the caption.
            Form form = FindForm();
            if (form != null)
                form.Text = caption;
        }

        public void SetNumberSeries(NumberSeries numberSeries)
        {
            this.numberSeries.SelectedItem = numberSeries;
        }

        #endregion

        private void UpdateButtons()
        {
            // Called on every selection change, so clearing the selection disables OK again.
            ok.Enabled = numberSeries.SelectedItem != null;
        }

        private void InitializeComponent()
        {
            this.caption = new Label();
            this.numberSeries = new ListBox();
            this.buttons = new FlowLayoutPanel();
            this.ok = new Button();
            this.cancel = new Button();
            this.caption.Name = "caption";
            this.caption.Dock = DockStyle.Top;
            this.caption.AutoSize = true;
            this.caption.Padding = new Padding(6);
            this.numberSeries.Name = "numberSeries";
            this.numberSeries.Dock = DockStyle.Fill;
            this.numberSeries.DisplayMember = "Name";
            this.numberSeries.SelectedIndexChanged += (s, e) => UpdateButtons();
            this.numberSeries.DoubleClick += (s, e) => { if (ok.Enabled) ok.PerformClick(); };
            this.ok.Name = "ok";
            this.ok.Text = "OK";
            this.ok.Enabled = false;
            this.ok.Click += (s, e) => Controller.OnOk((NumberSeries) numberSeries.SelectedItem);
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.Click += (s, e) => Controller.OnCancel();
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.cancel);
            this.buttons.Controls.Add(this.ok);
            this.Controls.Add(this.numberSeries);
            this.Controls.Add(this.buttons);
            this.Controls.Add(this.caption);
            this.Size = new System.Drawing.Size(320, 240);
        }
    }
}
