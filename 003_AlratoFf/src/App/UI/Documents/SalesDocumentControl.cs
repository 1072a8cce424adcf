/*
 * Sales document editors are built here on top of the general items-document editor. The
 * constructor adds VAT mode and zone fields to the inherited field table, and four calculation
 * panels side by side in a strip at the bottom of the inherited body. Through the
 * ISalesDocumentView members, the document's controller reaches the child controllers of three of
 * those panels. Each time a voucher is bound, the VAT-per-code panel gets its currency format and
 * reloads. The subclass chooses which item grid is created, through CreateItemsView.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Base of the editors of sales documents: the VAT mode and zone among the fields, and under the
    /// lines the calculation of the chosen line, the cost summary, the VAT per code and the totals.
    /// </summary>
    public class SalesDocumentControl : ItemsDocumentControl, ISalesDocumentView
    {
        /// <summary>
        /// Strip at the bottom of the body that holds the four calculation panels as equal columns.
        /// </summary>
        private TableLayoutPanel totals;
        private SalesItemCalculationControl salesItemsCalculation;
        private DocumentCostSummaryControl documentCostSummary;
        private SalesDocumentVatSummaryControl vatSummary;
        private SalesDocumentSummaryControl summary;
        private WinfraComboEditor vatMode;
        private WinfraComboEditor vatZone;

        public SalesDocumentControl()
        {
            InitializeComponent();
        }

        #region ISalesDocumentView

        /// <summary>
        /// The explicit implementation gives the interface the typed controller; the cast assumes
        /// the base controller is a SalesDocumentController.
        /// </summary>
        SalesDocumentController ISalesDocumentView.Controller
        {
            get { return (SalesDocumentController) Controller; }
        }

        /// <summary>
        /// Each panel has its own controller, which the document controller reaches through these
        /// properties to push totals and line figures into it.
        /// </summary>
        public SalesDocumentSummaryController Summary
        {
            get { return summary.Controller; }
        }

        public SalesItemCalculationController SalesItemsCalculation
        {
            get { return salesItemsCalculation.Controller; }
        }

        public DocumentCostSummaryController DocumentCostSummaryController
        {
            get { return documentCostSummary.Controller; }
        }

        #endregion

        /// <summary>
        /// The VAT per code follows the document as it is loaded again after every change.
        /// </summary>
        public override void SetDataBinding(Voucher voucher)
        {
            // The base binding runs first, so the inherited fields are bound before the VAT panel
            // is told about the document.
            base.SetDataBinding(voucher);
            // A voucher that is not a SalesDocument gives null here, and its currency format is
            // not applied.
            var document = voucher as SalesDocument;
            if (document != null)
                vatSummary.SetCurrencyFormat(document.Currency.FormatString);
            vatSummary.Controller.LoadDocument(document);
        }

        public override void LoadCountryRelatedLists(Country country)
        {
            base.LoadCountryRelatedLists(country);
            // The lambda is handed over rather than the list, so LoadChoices reads the country's
            // VAT zones itself; false is passed through as LoadChoices expects.
            LoadChoices(vatZone, () => country.VatZones, false);
        }

        protected override ItemsControl CreateItemsView()
        {
            // Subclasses replace this grid with one for their own document type, as the sales
            // order editor does.
            return new SalesItemsControl();
        }

        /// <summary>
        /// this.fields and this.body come from the base class, whose constructor has already run,
        /// so the new fields follow the inherited ones and the totals strip is added to the
        /// existing body. The three VAT modes are loaded with their display aliases in matching
        /// order, so index i of the values goes with index i of the aliases. The strip is docked to
        /// the bottom at 280 pixels and has one full-height row. The loop adds a 25 percent column
        /// for each of the four panels, in the order calculation, cost, VAT per code, totals.
        /// </summary>
        private void InitializeComponent()
        {
            this.totals = new TableLayoutPanel();
            this.salesItemsCalculation = new SalesItemCalculationControl();
            this.documentCostSummary = new DocumentCostSummaryControl();
            this.vatSummary = new SalesDocumentVatSummaryControl();
            this.summary = new SalesDocumentSummaryControl();
            this.vatMode = new WinfraComboEditor();
            this.vatZone = new WinfraComboEditor();
            this.vatMode.Name = "vatMode";
            this.vatZone.Name = "vatZone";
            AddField(this.fields, "VAT mode", this.vatMode);
            AddField(this.fields, "VAT zone", this.vatZone);
            LoadChoices(this.vatMode, new[] { VatMode.Net, VatMode.Gross, VatMode.NoVat },
                new[] { Alrato.Data.Settings.GetEnumAlias(VatMode.Net), Alrato.Data.Settings.GetEnumAlias(VatMode.Gross),
                    Alrato.Data.Settings.GetEnumAlias(VatMode.NoVat) }, false);
            Bind(this.vatMode, "VatMode");
            Bind(this.vatZone, "VatZone");
            this.salesItemsCalculation.Name = "salesItemsCalculation";
            this.documentCostSummary.Name = "documentCostSummary";
            this.vatSummary.Name = "vatSummary";
            this.summary.Name = "summary";
            this.totals.Name = "totals";
            this.totals.Dock = DockStyle.Bottom;
            this.totals.Height = 280;
            this.totals.RowCount = 1;
            this.totals.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.totals.ColumnCount = 4;
            foreach (Control part in new Control[] { salesItemsCalculation, documentCostSummary, vatSummary, summary })
            {
                this.totals.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                part.Dock = DockStyle.Fill;
                this.totals.Controls.Add(part);
            }
            this.body.Controls.Add(this.totals);
        }
    }
}
