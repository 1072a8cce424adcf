using System;
using System.Windows.Forms;
using Alrato.Data;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company's payment terms by name, with New and Delete.
    /// </summary>
    public class PaymentTermsListControl : ControlBase, IPaymentTermsListView
    {
        private ToolStrip toolStrip;
        private ToolStripButton newButton;
        private ToolStripButton deleteButton;
        private ListBox list;

        public PaymentTermsListControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new PaymentTermsListController(this);
        }

        public new PaymentTermsListController Controller
        {
            get { return (PaymentTermsListController) base.Controller; }
        }

        #endregion

        #region IPaymentTermsListView

        public void LoadList(DataObjectCollection<PaymentTerms> paymentTerms)
        {
            object selected = list.SelectedItem;
            list.BeginUpdate();
            list.Items.Clear();
            foreach (PaymentTerms terms in paymentTerms)
                list.Items.Add(terms);
            list.EndUpdate();
            if (selected != null && list.Items.Contains(selected))
                list.SelectedItem = selected;
        }

        public void SelectPaymentTerms(PaymentTerms paymentTerms)
        {
            list.SelectedItem = paymentTerms;
        }

        public void SetAllowDelete(bool allowDelete)
        {
            deleteButton.Enabled = allowDelete;
        }

        #endregion

        /// <summary>
        /// Names changed in the editor show at once.
        /// </summary>
        protected override void DataObject_AfterChanges(BatchEventsArgs e)
        {
            base.DataObject_AfterChanges(e);
            list.DisplayMember = string.Empty;
            list.DisplayMember = "Name";
        }

        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.newButton = new ToolStripButton();
            this.deleteButton = new ToolStripButton();
            this.list = new ListBox();
            this.SuspendLayout();
            this.newButton.Name = "New";
            this.newButton.Text = "New";
            this.deleteButton.Name = "Delete";
            this.deleteButton.Text = "Delete";
            this.deleteButton.Enabled = false;
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.newButton, this.deleteButton });
            this.toolStrip.ItemClicked += (s, e) => Controller.OnToolClick(e.ClickedItem.Name);
            this.list.Name = "list";
            this.list.Dock = DockStyle.Fill;
            this.list.IntegralHeight = false;
            this.list.DisplayMember = "Name";
            this.list.SelectedIndexChanged += (s, e) => Controller.OnActivate(list.SelectedItem as PaymentTerms);
            this.list.DoubleClick += (s, e) => Controller.OnDoubleClick(list.SelectedItem as PaymentTerms);
            this.Controls.Add(this.list);
            this.Controls.Add(this.toolStrip);
            this.Size = new System.Drawing.Size(200, 250);
            this.ResumeLayout(false);
        }
    }
}
