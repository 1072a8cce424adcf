/*
 * This grid adds the sales columns (unit price, discount percent, VAT group, net and gross total)
 * to the base item grid, for SalesItem rows. The controller loads the VAT group choices and
 * switches the columns to suit the document's VAT mode and currency. The VAT group column is
 * looked up once, on first use, and then reused.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Item grid of a sales document: adds the unit price, the discount in percent, the VAT group
    /// (those that have a VAT code in the document's zone on its date) and the line total, net or
    /// gross as the document's VAT mode is.
    /// </summary>
    public class SalesItemsControl : ItemsControl, ISalesItemsView
    {
        private DataGridViewComboBoxColumn vatGroupColumn;

        public new SalesItemsController Controller
        {
            get { return (SalesItemsController) base.Controller; }
        }

        #region ISalesItemsView

        public void LoadVatGroups(IEnumerable<VatGroup> vatGroups, VatZone vatZone, DateTime date)
        {
            // The first choice has key 0 and an empty name, which lets a line have no VAT group.
            var choices = new List<KeyValuePair<long, string>> { new KeyValuePair<long, string>(0L, string.Empty) };
            foreach (VatGroup group in vatGroups)
                if (vatZone == null || vatZone.GetCode(group, date, true) != null)
                    choices.Add(new KeyValuePair<long, string>(group.ID, group.Name));
            SetChoices(VatGroupColumn, choices);
        }

        /// <summary>
        /// The mode picks the columns. Net shows VAT group and net total. Gross shows VAT group and
        /// gross total. NoVat hides the VAT group and shows the gross total column as the line
        /// total.
        /// </summary>
        public void SetVatMode(VatMode mode)
        {
            grid.Columns["VatGroupId"].Visible = mode != VatMode.NoVat;
            grid.Columns["NetTotal"].Visible = mode == VatMode.Net;
            grid.Columns["GrossTotal"].Visible = mode != VatMode.Net;
        }

        public void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed)
        {
            // Only the money columns are formatted; discount percent keeps its default format, and
            // the edit masks are not used here.
            grid.Columns["UnitPrice"].DefaultCellStyle.Format = formatString;
            grid.Columns["NetTotal"].DefaultCellStyle.Format = formatString;
            grid.Columns["GrossTotal"].DefaultCellStyle.Format = formatString;
        }

        #endregion

        protected override Type ItemType
        {
            get { return typeof(SalesItem); }
        }

        protected override void AddColumns(List<string> fields, List<string> captions)
        {
            base.AddColumns(fields, captions);
            // These names are bound property names; they must match the column names the other
            // methods look up, and each caption goes with the field at the same index.
            fields.AddRange(new[] { "UnitPrice", "DiscountPercent", "VatGroupId", "NetTotal", "GrossTotal" });
            captions.AddRange(new[] { "Unit price", "Discount %", "VAT", "Net total", "Total" });
        }

        /// <summary>
        /// Built on first access from the "VatGroupId" column; the choices bind their Key and Value
        /// to its value and display text.
        /// </summary>
        private DataGridViewComboBoxColumn VatGroupColumn
        {
            get
            {
                if (vatGroupColumn == null)
                    vatGroupColumn = ChoiceColumn("VatGroupId", "Key", "Value");
                return vatGroupColumn;
            }
        }
    }
}
