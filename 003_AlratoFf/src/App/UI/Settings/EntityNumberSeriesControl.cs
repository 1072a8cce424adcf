/*
 * Fills a list and a default-series combo with the same series objects from the controller, and
 * binds the name and next-number editors to the series selected in the list. Picking a default is
 * reported through Controller.OnChangeDefaultNumber, and New asks Controller.CreateNew for a
 * series and shows it. Leaving either editor saves the shown series. The loading flag is raised
 * around every change the code itself makes to the list or combo, so the events these changes
 * raise do not re-enter ShowSeries, save, or report a default the user did not pick.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Editors;
using DataObjects.NET;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The number series of one numbered type: which series is the default, and the name and next
    /// number of the series chosen in the list, saved when the editor is left. New adds a series.
    /// </summary>
    public class EntityNumberSeriesControl : ControlBase, IEntityNumberSeriesView
    {
        private TableLayoutPanel table;
        private UltraLabel lblDefault;
        private UltraComboEditor cmbDefault;
        private ListBox lstSeries;
        private UltraButton btnNew;
        private UltraLabel lblName;
        private WinfraTextEditor txtName;
        private UltraLabel lblNextNumber;
        private WinfraNumericEditor numNextNumber;

        /// <summary>
        /// Set while the lists are filled from the controller, so the selection made there is not
        /// taken for a choice of the user.
        /// </summary>
        private bool loading;

        public EntityNumberSeriesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new EntityNumberSeriesController(this);
        }

        public new EntityNumberSeriesController Controller
        {
            get { return (EntityNumberSeriesController) base.Controller; }
        }

        #endregion

        #region IEntityNumberSeriesView Members

        public void LoadNumberSeries(QueryResult numberSeries)
        {
            // Taken before the lists are cleared, so the same series can be shown again after a
            // reload.
            var shown = EditingObject as NumberSeries;
            // Clearing and refilling can raise SelectedIndexChanged and ValueChanged; the flag
            // keeps those handlers idle while the lists are filled.
            loading = true;
            try
            {
                lstSeries.Items.Clear();
                cmbDefault.Items.Clear();
                foreach (NumberSeries series in numberSeries)
                {
                    lstSeries.Items.Add(series);
                    cmbDefault.Items.Add(series);
                }
            }
            finally
            {
                loading = false;
            }
            // Shows the previously shown series if it is still in the loaded list, otherwise the
            // first one, otherwise null, which disables the editors. For example, if three series
            // are loaded and the one shown before was removed, the first of the three is shown.
            ShowSeries(shown != null && lstSeries.Items.Contains(shown) ? shown
                : lstSeries.Items.Count > 0 ? (NumberSeries) lstSeries.Items[0] : null);
        }

        public void SetNumberSeriesUsage(CompanyProfile companyProfile, NumberSeriesType numberSeriesType)
        {
            // Series can be chosen and edited once the page knows whose series of which type it shows.
            table.Enabled = companyProfile != null && numberSeriesType != NumberSeriesType.None;
        }

        public void SetDefaultNumberSeries(NumberSeries numberSeries)
        {
            // A default set by the controller must not come back to it through
            // cmbDefault_ValueChanged as if the user had chosen it.
            loading = true;
            try
            {
                cmbDefault.Value = numberSeries;
            }
            finally
            {
                loading = false;
            }
        }

        #endregion

        /// <summary>
        /// Binds the name and next number editors to the series.
        /// </summary>
        private void ShowSeries(NumberSeries series)
        {
            // Setting SelectedItem below raises SelectedIndexChanged, which would call ShowSeries
            // again; the flag stops that.
            loading = true;
            try
            {
                lstSeries.SelectedItem = series;
                EditingObject = series;
                bm.DataSource = series;
                // With no series shown, both editors are disabled, so nothing can be typed.
                txtName.Enabled = numNextNumber.Enabled = series != null;
                if (series != null)
                    bm.Fill(this);
            }
            finally
            {
                loading = false;
            }
        }

        public override void OnSave(Control singleControl)
        {
            // When no series is shown, the guard means nothing is saved.
            if (bm.DataSource != null)
                bm.Save(this);
        }

        private void editor_Validated(object sender, EventArgs e)
        {
            // Skips validation that happens while the code rebinds the editors, and any validation
            // when no series is shown.
            if (!loading && EditingObject != null)
            {
                Save();
                // Repaints the list, whose entries show each series' name and next number through
                // series_Format.
                lstSeries.Refresh();
            }
        }

        private void lstSeries_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the code changes the selection, ShowSeries has already shown the series.
            if (!loading)
                ShowSeries(lstSeries.SelectedItem as NumberSeries);
        }

        private void cmbDefault_ValueChanged(object sender, EventArgs e)
        {
            // A cleared combo passes null to the controller.
            if (!loading)
                Controller.OnChangeDefaultNumber(cmbDefault.Value as NumberSeries);
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            // The new series is added to both lists while the flag is set, then ShowSeries selects
            // and binds it. Focus moves to its name so it can be named first.
            NumberSeries series = Controller.CreateNew();
            loading = true;
            try
            {
                lstSeries.Items.Add(series);
                cmbDefault.Items.Add(series);
            }
            finally
            {
                loading = false;
            }
            ShowSeries(series);
            txtName.Focus();
        }

        private void series_Format(object sender, ListControlConvertEventArgs e)
        {
            var series = e.ListItem as NumberSeries;
            // The list and the combo share this handler. Items that are not series keep their
            // default text.
            if (series != null)
                e.Value = string.Format(Strings.NumberSeriesDropDownFormat, series.Name, series.NextNumber);
        }

        #region IView Members

        /// <summary>
        /// These explicit interface members forward to the control's own properties.
        /// </summary>
        bool IView.UseWaitCursor
        {
            get { return UseWaitCursor; }
            set { UseWaitCursor = value; }
        }

        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IControlView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The table has three columns. Labels size to their text, the second column takes the
        /// remaining width, and the third holds New beside the list, which spans the first two
        /// columns. Both editors share editor_Validated and both lists share series_Format. The
        /// name holds at most 60 characters, and the next number is an integer from 0 to
        /// int.MaxValue.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new System.Windows.Forms.TableLayoutPanel();
            this.lblDefault = new Infragistics.Win.Misc.UltraLabel();
            this.cmbDefault = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.lstSeries = new System.Windows.Forms.ListBox();
            this.btnNew = new Infragistics.Win.Misc.UltraButton();
            this.lblName = new Infragistics.Win.Misc.UltraLabel();
            this.txtName = new Alrato.WinForms.Editors.WinfraTextEditor();
            this.lblNextNumber = new Infragistics.Win.Misc.UltraLabel();
            this.numNextNumber = new Alrato.WinForms.Editors.WinfraNumericEditor();
            this.table.SuspendLayout();
            this.SuspendLayout();
            // 
            // table
            // 
            this.table.ColumnCount = 3;
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.table.Controls.Add(this.lblDefault, 0, 0);
            this.table.Controls.Add(this.cmbDefault, 1, 0);
            this.table.Controls.Add(this.lstSeries, 0, 1);
            this.table.Controls.Add(this.btnNew, 2, 1);
            this.table.Controls.Add(this.lblName, 0, 2);
            this.table.Controls.Add(this.txtName, 1, 2);
            this.table.Controls.Add(this.lblNextNumber, 0, 3);
            this.table.Controls.Add(this.numNextNumber, 1, 3);
            this.table.SetColumnSpan(this.lstSeries, 2);
            this.table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table.RowCount = 4;
            this.table.Name = "table";
            // 
            // lblDefault
            // 
            this.lblDefault.AutoSize = true;
            this.lblDefault.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDefault.Text = "Default series";
            // 
            // cmbDefault
            // 
            this.cmbDefault.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbDefault.FormattingEnabled = true;
            this.cmbDefault.Name = "cmbDefault";
            this.cmbDefault.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.series_Format);
            this.cmbDefault.ValueChanged += new System.EventHandler(this.cmbDefault_ValueChanged);
            // 
            // lstSeries
            // 
            this.lstSeries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstSeries.FormattingEnabled = true;
            this.lstSeries.Height = 56;
            this.lstSeries.IntegralHeight = false;
            this.lstSeries.Name = "lstSeries";
            this.lstSeries.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.series_Format);
            this.lstSeries.SelectedIndexChanged += new System.EventHandler(this.lstSeries_SelectedIndexChanged);
            // 
            // btnNew
            // 
            this.btnNew.AutoSize = true;
            this.btnNew.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnNew.Name = "btnNew";
            this.btnNew.Text = "New";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblName.Text = "Name";
            // 
            // txtName
            // 
            this.txtName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtName.MaxLength = 60;
            this.txtName.Name = "txtName";
            this.txtName.Validated += new System.EventHandler(this.editor_Validated);
            this.bm.SetBindingExpression(this.txtName, "Name");
            // 
            // lblNextNumber
            // 
            this.lblNextNumber.AutoSize = true;
            this.lblNextNumber.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblNextNumber.Text = "Next number";
            // 
            // numNextNumber
            // 
            this.numNextNumber.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.numNextNumber.Minimum = 0;
            this.numNextNumber.Maximum = int.MaxValue;
            this.numNextNumber.Name = "numNextNumber";
            this.numNextNumber.NumericType = Infragistics.Win.UltraWinEditors.NumericType.Integer;
            this.numNextNumber.Validated += new System.EventHandler(this.editor_Validated);
            this.bm.SetBindingExpression(this.numNextNumber, "NextNumber");
            // 
            // EntityNumberSeriesControl
            // 
            this.Controls.Add(this.table);
            this.Name = "EntityNumberSeriesControl";
            this.Size = new System.Drawing.Size(420, 141);
            this.table.ResumeLayout(false);
            this.table.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
