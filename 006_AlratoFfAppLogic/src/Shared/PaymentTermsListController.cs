/*
 * Lists the company profile's payment terms in a view, tracks the selected entry, and handles the
 * New and Delete toolbar keys. OnActivate records the selection and allows delete only when
 * something is selected. Activations and double clicks are passed on through PaymentTermsActivate
 * and PaymentTermsDoubleClick. New creates terms with a localized default name, reloads the list
 * and selects them. Delete removes the terms last passed to OnActivate and reloads. Both actions
 * run through ExecTransactionally on Context.CompanyProfile's collection.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Entities = Core.Entities;
    using Alrato.Ff.App.Logic.Properties;
    using Alrato.Data;

    public class PaymentTermsListController : ControlControllerBase
    {
        public PaymentTermsListController(IPaymentTermsListView view)
            : base(view)
        { 
        }

        public IPaymentTermsListView View
        {
            get
            {
                return (IPaymentTermsListView)base.View;
            }
        }

        protected override void OnLoadCompanyProfile(Entities.CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);
            // The list is filled after the base handler, from the given profile's PaymentTerms.
            View.LoadList(companyProfile.PaymentTerms);
        }

        #region Event handling

        public void OnDoubleClick(Entities.PaymentTerms paymentTerms)
        {
            // Fires only when subscribers exist.
            if (PaymentTermsDoubleClick != null)
                PaymentTermsDoubleClick(paymentTerms);
        }

        /// <summary>
        /// Event for double clicking on an item
        /// </summary>
        public event SelectPaymentTermsHandler PaymentTermsDoubleClick;

        /// <summary>
        /// Event for single clicking on an item
        /// </summary>
        public event SelectPaymentTermsHandler PaymentTermsActivate;

        /// <summary>
        /// The terms most recently passed to OnActivate, possibly null. Delete acts on this field.
        /// </summary>
        private Entities.PaymentTerms current;

        public void OnActivate(Entities.PaymentTerms paymentTerms)
        {
            this.current = paymentTerms;
            // Delete is enabled only while terms are selected; null means no selection.
            View.SetAllowDelete(current != null);
            if (PaymentTermsActivate != null)
                PaymentTermsActivate(current);
        }

        public void OnToolClick(string key)
        {
            TransactionalOperation createPaymentTermsOperation = null;
            TransactionalOperation deletePaymentTermsOperation = null;
            // Any key besides New and Delete does nothing.
            switch (key)
            {
                case "New":
                    if (createPaymentTermsOperation == null)
                        createPaymentTermsOperation = new TransactionalOperation(
                            delegate()
                            {
                                // The new terms get the name from Resources.NewPaymentTermsName
                                // and are created in the profile's own collection.
                                Entities.PaymentTerms newPaymentTerms = Create.PaymentTerms(
                                    this.Context.CompanyProfile.PaymentTerms,
                                    Resources.NewPaymentTermsName);
                
                                // update view with the new payment terms
                                View.LoadList(this.Context.CompanyProfile.PaymentTerms);
                                // Selecting happens after the reload, so the new entry is already
                                // listed when the view selects it.
                                View.SelectPaymentTerms(newPaymentTerms);
                            }
                            );
                    ExecTransactionally(createPaymentTermsOperation);
                    break;

                case "Delete":
                    if (deletePaymentTermsOperation == null)
                        deletePaymentTermsOperation = new TransactionalOperation(
                            delegate()
                            {
                                // remove it
                                this.Context.CompanyProfile.PaymentTerms.Remove(current);
                                // update
                                this.View.LoadList(this.Context.CompanyProfile.PaymentTerms);
                            }
                            );
                    // Removing and reloading the list both happen in one transactional operation.
                    ExecTransactionally(deletePaymentTermsOperation);
                    break;
            }
        }


        #endregion
        #region SelectPaymentTermsHandler
        /// <summary>
        /// Receives the payment terms that were clicked or activated, which may be null.
        /// </summary>
        public delegate void SelectPaymentTermsHandler(Entities.PaymentTerms paymentTerms);
        #endregion
    }
}
