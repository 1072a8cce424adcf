/*
 * Payment registration for a customer. Selecting open account entries sets the amount to their sum
 * plus rounding, and typing an amount selects the entries the account service suggests. A shared
 * flag stops each update from re-triggering the other. On OK, an amount that matches the entries
 * closes them with a new payment in one transaction. A mismatch opens a dialog where cash
 * discounts can be assigned before closing.
 */
using System;
using System.Collections.Generic;
using DataObjects.NET;
using Alrato.Data;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;
using Alrato.Ff.App.Logic.Properties;

namespace Alrato.Ff.App.Logic.Journal
{
    public class RegisterPaymentController : ControlControllerBase
    {
        /// <summary>
        /// Re-entrancy guard: setting Amount or selecting entries raises the opposite handler,
        /// which would otherwise loop.
        /// </summary>
        private bool isCalculating;
        private IRegisterPaymentAssignDifferenceView assignEntriesView;
        /// <summary>
        /// Snapshot of the selection taken on OK and reused by the difference dialog's handler.
        /// </summary>
        private List<IAccountEntry> entries;

        public RegisterPaymentController(IRegisterPaymentView view) : base(view)
        {
        }

        public new IRegisterPaymentView View
        {
            get { return (IRegisterPaymentView)base.View; }
        }

        public override void OnLoad(EventArgs e)
        {
            View.AccountEntries.Customer = View.CustomerChooser.SelectedCustomer;
            // Only open entries are offered, for the customer preselected in the chooser.
            View.AccountEntries.EntryStatusFilter = AccountEntryStatus.Open;
            View.AccountEntries.View.SelectedItemsChanged += View_OnSelectedItemsChanged;
            View.CustomerChooser.CustomerSet += CustomerChooser_OnCustomerSet;
            View.Date = DateTime.Today;

            base.OnLoad(e);
        }

        protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);

            Currency currency = companyProfile.BaseCurrency;
            View.SetCurrencyFormat(currency.FormatString, currency.EditMask);
        }

        private void View_OnSelectedItemsChanged(object sender, EventArgs e)
        {
            if(isCalculating) return;

            isCalculating = true;
            try
            {
                IEnumerable<IAccountEntry> newEntries = 
                    View.AccountEntries.View.SelectedItems.CastEnumerable<IAccountEntry>();
                // Selected entries summing 500 with a rounding sum of 0 give an amount of 500.
                // Amount is only written when it differs.
                decimal sum = Session.GetService<AccountService>().SumOfAccountEntries(
                    newEntries, false) +  AccountService.GetRoundingSum(newEntries);
                if (sum != View.Amount)
                {
                    View.Amount = sum;
                }
            }
            finally
            {
                isCalculating = false;
            }
        }

        private void CustomerChooser_OnCustomerSet(Customer customer)
        {
            View.AccountEntries.Customer = customer;
        }

        public void OnOkClick()
        {
            AccountService service = Session.GetService<AccountService>();

            IEnumerable<IAccountEntry> newEntries = 
                View.AccountEntries.View.SelectedItems.CastEnumerable<IAccountEntry>();

            entries = new List<IAccountEntry>(newEntries);

            decimal sum = service.SumOfAccountEntries(entries, false);

            // Matches either with or without rounding, so a rounded amount also closes directly;
            // for example, entries of 500 with an amount of 500 close, while 480 opens the dialog.
            bool amountEqualsSum = sum == View.Amount 
                || (sum + AccountService.GetRoundingSum(entries)) == View.Amount;

            // If the sum of selected entries are same as amount, just close entries.
            if (amountEqualsSum)
            {
                DataObjects.NET.Session.TransactionalOperation operation = delegate
                {
                    // The payment is created inside the transaction so it is added and closed
                    // together with the entries.
                    entries.Add(CreatePayment());
                    service.CloseEntries(entries, true);
                };

                if (TryExecTransactionally(operation, true))
                {
                    // The form closes only if the transaction succeeded.
                    CloseForm();
                }
            }
            else
            {
                // Open the assign dialog.
                IControlFormView window = 
                    ShellController.BootStrapper.CreateViewInWindow<IRegisterPaymentAssignDifferenceView>(out assignEntriesView);

                RegisterPaymentAssignDifferenceController dialog = assignEntriesView.Controller;
                // The dialog gets the selected entries and the entered amount to assign the
                // difference.
                dialog.Load(entries, View.Amount);

                dialog.Ok += AssignDifferences_OnOk;
                dialog.Cancel += delegate
                {
                    window.Close();                        
                };
                window.ShowDialog(View);
            }
        }

        private void AssignDifferences_OnOk(object sender, EventArgs e)
        {
            // Add the correction entries and the payment.
            TryExecTransactionally(delegate
            {
                AccountService service = Session.GetService<AccountService>();
                // Works on a copy so the stored selection is not changed if the transaction fails.
                List<IAccountEntry> entries = new List<IAccountEntry>(this.entries);
                foreach (DiscountSpecifiedAccountEntry entry in assignEntriesView.Controller.InvoiceEntries)
                {
                    // Only create a correction entry if the user has written a amount.
                    if (entry.DiscountAmount != 0)
                    {
                        // Each invoice entry with a non-zero discount gets a cash discount for
                        // that amount.
                        CashDiscount correctionEntry = Create.CashDiscount((Invoice) entry.Entry, entry.DiscountAmount);
                        entries.Add(correctionEntry);
                    }
                }

                // Create a payment entry.
                entries.Add(CreatePayment());

                // Entries are closed when the dialog asks for correction entries or when
                // everything, payment included, nets to zero; otherwise only the new records are
                // kept.
                if (assignEntriesView.CreateCorrectionEntry||
                    service.SumOfAccountEntries(entries, false) == 0)
                {
                    service.CloseEntries(entries, true);
                }

                // Close the assign form.
                assignEntriesView.Controller.CloseForm();                
                // Both forms are closed inside the transactional delegate, after the closing step.
                CloseForm();                
            },
            true
            );
        }

        private Payment CreatePayment()
        {
            Customer customer =
                View.CustomerChooser.SelectedCustomer;

            // The payment uses the chooser's customer with the view's date and amount.
            Payment payment = Create.Payment(customer, View.Date, View.Amount);
            return payment;
        }

        public void OnCancel()
        {
            CloseForm();
        }

        public void OnAmountChanged()
        {
            if (isCalculating) return;

            isCalculating = true;
            try
            {
                // Get the customer.
                Customer customer = View.AccountEntries.Customer;
                // Returning here still resets the guard through the finally block.
                if (customer == null) return;

                // Get the account decided entries based on the amount.
                // The method gets the payment suggestion.
                var accountEntries = Session.GetService<AccountService>().SuggestPayment(customer, View.Amount);
                // Null means no suggestion, leaving the current selection unchanged.
                if (accountEntries != null)
                {
                    var entries = new List<Voucher>();
                    foreach (var entry in accountEntries)
                    {
                        entries.Add((Voucher) entry.Entry);
                    }

                    // The suggested entries are selected as vouchers; the guard keeps this from
                    // recomputing Amount.
                    View.AccountEntries.View.SelectItems(entries);
                }
            }
            finally
            {
                isCalculating = false;
            }
        }
    }
}
