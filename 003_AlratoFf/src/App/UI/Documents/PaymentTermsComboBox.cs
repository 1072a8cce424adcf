using System;
using System.Windows.Forms;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The payment terms of a quote or sales order: the company's terms, the one the document's
    /// snapshot was made of chosen; Chosen only for the user's choice, not for what the view set.
    /// </summary>
    public class PaymentTermsComboBox : ComboBox
    {
        private int loading;

        public PaymentTermsComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DisplayMember = "Name";
        }

        /// <summary>
        /// Raised when the user chose terms.
        /// </summary>
        public event EventHandler Chosen;

        public void LoadTerms(CompanyProfile companyProfile)
        {
            loading++;
            try
            {
                Items.Clear();
                foreach (PaymentTerms terms in companyProfile.PaymentTerms)
                    Items.Add(terms);
            }
            finally
            {
                loading--;
            }
        }

        public void ShowTerms(PaymentTerms snapshot)
        {
            loading++;
            try
            {
                SelectedItem = null;
                if (snapshot != null)
                    foreach (PaymentTerms terms in Items)
                        if (terms.Name == snapshot.Name)
                            SelectedItem = terms;
            }
            finally
            {
                loading--;
            }
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            if (loading == 0 && Chosen != null)
                Chosen(this, EventArgs.Empty);
        }
    }
}
