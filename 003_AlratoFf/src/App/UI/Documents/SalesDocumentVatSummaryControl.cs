/*
 * This panel lists the VAT of a sales document per VAT code, in a three-column list of name, net
 * and VAT amount. The controller pushes the whole list through Show, which rebuilds the rows and
 * formats both amounts with the currency format last set. The parent editor sets that format
 * before the controller loads the document, so the amounts come out in the document's currency.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The VAT of a sales document per VAT code: its name, the net amount it applies to and the VAT.
    /// </summary>
    public class SalesDocumentVatSummaryControl : ControlBase, ISalesDocumentVatSummaryView
    {
        private ListView list;
        /// <summary>
        /// Format used until SetCurrencyFormat is called, and kept between calls.
        /// </summary>
        private string formatString = "#,##0.00";

        public SalesDocumentVatSummaryControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SalesDocumentVatSummaryController(this);
        }

        public new SalesDocumentVatSummaryController Controller
        {
            get { return (SalesDocumentVatSummaryController) base.Controller; }
        }

        #endregion

        #region ISalesDocumentVatSummaryView

        public void Show(IList<VatSpecifiedAmount> vatSummaries)
        {
            // BeginUpdate and EndUpdate wrap the rebuild, so the list is redrawn once rather than
            // once per code. Rows are replaced rather than merged, so each call shows exactly the
            // given list.
            list.BeginUpdate();
            list.Items.Clear();
            foreach (VatSpecifiedAmount amount in vatSummaries)
                list.Items.Add(new ListViewItem(new[] { amount.Name, amount.Net.ToString(formatString), amount.Vat.ToString(formatString) }));
            list.EndUpdate();
        }

        public void Clear()
        {
            list.Items.Clear();
        }

        #endregion

        /// <summary>
        /// Amounts are shown in the format of the document's currency.
        /// </summary>
        public void SetCurrencyFormat(string format)
        {
            // Only the stored format changes, so rows already shown keep their old text until the
            // next Show.
            formatString = format;
        }

        private void InitializeComponent()
        {
            this.list = new ListView();
            this.list.Name = "list";
            this.list.Dock = DockStyle.Fill;
            this.list.View = View.Details;
            this.list.FullRowSelect = true;
            this.list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.list.Columns.Add("VAT", 110);
            this.list.Columns.Add("Net", 80, HorizontalAlignment.Right);
            this.list.Columns.Add("VAT amount", 80, HorizontalAlignment.Right);
            // The columns share the list's width (3:3:4), so all three stay in view.
            this.list.Resize += (s, e) =>
            {
                for (int i = 0; i < 3; i++)
                    this.list.Columns[i].Width = (this.list.ClientSize.Width - 1) * new[] { 3, 3, 4 }[i] / 10;
            };
            this.Controls.Add(this.list);
            this.Size = new System.Drawing.Size(280, 110);
        }
    }
}
