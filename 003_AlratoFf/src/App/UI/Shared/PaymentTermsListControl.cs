/*
 * Adapts TermsListControlBase to PaymentTerms: the base's tool clicks, activations and double
 * clicks are forwarded to a PaymentTermsListController. The view's LoadList and SelectPaymentTerms
 * hand over to the base's LoadTerms and SelectTerms.
 */
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company's payment terms by name, with New and Delete.
    /// </summary>
    public class PaymentTermsListControl : TermsListControlBase<PaymentTerms>, IPaymentTermsListView
    {
        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new PaymentTermsListController(this);
        }

        public new PaymentTermsListController Controller
        {
            get { return (PaymentTermsListController) base.Controller; }
        }

        protected override void OnToolClick(string key)
        {
            // The key comes from the base class unchanged; the controller decides what it means.
            Controller.OnToolClick(key);
        }

        protected override void OnActivate(PaymentTerms terms)
        {
            Controller.OnActivate(terms);
        }

        protected override void OnDoubleClick(PaymentTerms terms)
        {
            Controller.OnDoubleClick(terms);
        }

        #endregion

        #region IPaymentTermsListView

        public void LoadList(DataObjectCollection<PaymentTerms> paymentTerms)
        {
            // The base's LoadTerms fills the list and handles the selection.
            LoadTerms(paymentTerms);
        }

        public void SelectPaymentTerms(PaymentTerms paymentTerms)
        {
            SelectTerms(paymentTerms);
        }

        #endregion
    }
}
