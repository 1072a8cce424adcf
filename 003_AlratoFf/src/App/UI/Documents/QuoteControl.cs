/*
 * Adds the quote's fields to the sales document editor and passes the user's changes to a
 * QuoteController. The status list is filled once with five choices; ShowQuoteStatus selects the
 * one the controller reports, and a user's pick goes to SetQuoteStatus and is then read back, so
 * the list ends up showing the controller's status. Payment terms are loaded from the company
 * profile and matched to the quote's own terms by name; only a user's choice reaches
 * PaymentTermsSelected. Delivery date and days valid are bound to the quote's fields.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The quote editor: a sales document with its quote status (draft, open, won, lost, cancelled;
    /// changed as the user confirms, editable while the quote is locked), delivery date, days valid
    /// and payment terms, and the tools that make a sales order, an invoice or a delivery note of it.
    /// </summary>
    public class QuoteControl : SalesDocumentControl, IQuoteView
    {
        private ComboBox quoteStatus;
        private WinfraDateTimeEditor deliveryDate;
        private WinfraNumericEditor daysValid;
        private PaymentTermsComboBox paymentTerms;
        /// <summary>
        /// Above zero while the view selects a status itself, so the change event does not send it
        /// back to the controller.
        /// </summary>
        private int settingQuoteStatus;

        public QuoteControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new QuoteController(this);
        }

        public new QuoteController Controller
        {
            get { return (QuoteController) base.Controller; }
        }

        #endregion

        #region IQuoteView

        public new QuoteItemsController Items
        {
            get { return (QuoteItemsController) base.Items; }
        }

        #endregion

        protected override ItemsControl CreateItemsView()
        {
            return new QuoteItemsControl();
        }

        public override void SetDataBinding(Voucher voucher)
        {
            base.SetDataBinding(voucher);
            var quote = voucher as Quote;
            ShowQuoteStatus();
            // Shown after the base binding; a voucher that is not a quote, or null, clears the
            // terms.
            paymentTerms.ShowTerms(quote == null ? null : quote.PaymentTerms);
        }

        public override void SetLocked(bool isLocked)
        {
            base.SetLocked(isLocked);
            // The base lock may disable this with the other fields; it is enabled again so a
            // locked quote's status can still be changed.
            quoteStatus.Enabled = true;
        }

        public override void LoadCompanyProfileRelatedLists(CompanyProfile companyProfile)
        {
            base.LoadCompanyProfileRelatedLists(companyProfile);
            paymentTerms.LoadTerms(companyProfile);
        }

        private void ShowQuoteStatus()
        {
            settingQuoteStatus++;
            try
            {
                QuotesStatus status = Controller.GetQuoteStatus();
                // There is no break, and a status outside the five leaves the previous selection.
                foreach (Choice choice in quoteStatus.Items)
                    if (Equals(choice.Value, status))
                        quoteStatus.SelectedItem = choice;
            }
            finally
            {
                settingQuoteStatus--;
            }
        }

        private void quoteStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            var choice = quoteStatus.SelectedItem as Choice;
            if (settingQuoteStatus > 0 || choice == null)
                return;
            // The Choice holds the status boxed, so it is cast back before going to the
            // controller.
            Controller.SetQuoteStatus((QuotesStatus) choice.Value);
            // A refused change leaves the status it was.
            ShowQuoteStatus();
        }

        /// <summary>
        /// Math.Max keeps the header's own height when it is already taller than the fields need.
        /// </summary>
        private void InitializeComponent()
        {
            this.quoteStatus = new ComboBox();
            this.deliveryDate = new WinfraDateTimeEditor();
            this.daysValid = new WinfraNumericEditor();
            this.paymentTerms = new PaymentTermsComboBox();
            AddTool("CreateSalesOrder", "Sales order");
            AddTool("CreateInvoice", "Invoice");
            AddTool("CreateDeliveryNote", "Delivery note");
            this.quoteStatus.Name = "quoteStatus";
            this.quoteStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            this.quoteStatus.DisplayMember = "Name";
            foreach (QuotesStatus value in new[] { QuotesStatus.Draft, QuotesStatus.Open, QuotesStatus.Won, QuotesStatus.Lost, QuotesStatus.Cancelled })
                this.quoteStatus.Items.Add(new Choice(value, Alrato.Data.Settings.GetEnumAlias(value)));
            this.quoteStatus.SelectedIndexChanged += quoteStatus_SelectedIndexChanged;
            AddField(this.fields, "Quote status", this.quoteStatus);
            this.deliveryDate.Name = "deliveryDate";
            AddField(this.fields, "Delivery date", this.deliveryDate);
            Bind(this.deliveryDate, "DeliveryDate");
            this.daysValid.Name = "daysValid";
            this.daysValid.NumericType = NumericType.Integer;
            this.daysValid.Nullable = true;
            AddField(this.fields, "Days valid", this.daysValid);
            Bind(this.daysValid, "DaysValid");
            this.paymentTerms.Name = "paymentTerms";
            this.paymentTerms.Chosen += (s, e) => Controller.PaymentTermsSelected((PaymentTerms) paymentTerms.SelectedItem);
            AddField(this.fields, "Payment terms", this.paymentTerms);
            FieldTable.AddFiller(this.fields);
            // The quote has more fields than the other documents: its header is as high as they are.
            this.header.Height = Math.Max(this.header.Height, this.fields.GetPreferredSize(System.Drawing.Size.Empty).Height + this.fields.Margin.Vertical);
        }
    }
}
