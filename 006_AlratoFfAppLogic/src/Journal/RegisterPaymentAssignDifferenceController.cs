/*
 * Backs the dialog that assigns a payment difference across invoices. Load stores the chosen
 * entries and the paid amount, asks AccountService for a suggested split and keeps only the
 * invoice lines. The correction amount shown is recomputed on load and whenever an invoice
 * changes. Ok and Cancel are raised as events for the hosting form to handle.
 */
using System;
using System.Collections.Generic;

using Alrato.Data;

using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Journal
{
	public class RegisterPaymentAssignDifferenceController : ControlControllerBase
	{
		public RegisterPaymentAssignDifferenceController(IRegisterPaymentAssignDifferenceView view) : base(view)
		{ }

		public new IRegisterPaymentAssignDifferenceView View
		{
			get { return (IRegisterPaymentAssignDifferenceView)base.View; }
		}

		private List<DiscountSpecifiedAccountEntry> invoiceEntries;
		private decimal paidAmount;
		private List<IAccountEntry> selectedAccountEntries;

		public void Load(List<IAccountEntry> accountEntries, decimal amount)
		{
			this.selectedAccountEntries = accountEntries;
			this.paidAmount = amount;

			AccountService accountService = Session.GetService<AccountService>();
			List<DiscountSpecifiedAccountEntry> suggestedPayment = accountService.SuggestPayment(selectedAccountEntries, paidAmount);
			// When no suggestion comes back, every Invoice among the entries is listed with a
			// discount of 0.
			if (suggestedPayment != null && suggestedPayment.Count > 0)
			{
				invoiceEntries = suggestedPayment.FindAll(delegate(DiscountSpecifiedAccountEntry e)
				{
					return e.Entry is Invoice;
				});
			}
			else
			{
				invoiceEntries = new List<DiscountSpecifiedAccountEntry>(selectedAccountEntries.Count);
				foreach (IAccountEntry accountEntry in selectedAccountEntries)
				{
					if (accountEntry is Invoice)
					{
						invoiceEntries.Add(new DiscountSpecifiedAccountEntry(accountEntry, 0));
					}
				}
			}

			View.LoadInvoices(invoiceEntries);
			UpdateCorrectionAmount();
		}

		public List<DiscountSpecifiedAccountEntry> InvoiceEntries
		{
			get { return invoiceEntries; }
		}

		public event EventHandler Ok;

		public event EventHandler Cancel;

		public void OnOk()
		{
			if (Ok != null)
				Ok(this, EventArgs.Empty);
		}

		public void OnCancel()
		{
			if (Cancel != null)
				Cancel(this, EventArgs.Empty);
		}

		public void OnInvoiceChanged()
		{
			UpdateCorrectionAmount();
		}
		
		private void UpdateCorrectionAmount()
		{
			decimal accountAmount = 0;
			// Sums all selected entries, invoices or not, while discounts come only from the
			// invoice lines.
			foreach (IAccountEntry ae in selectedAccountEntries)
			{
				accountAmount += ae.AccountAmount;
			}

			decimal discountAmount = 0;
			foreach (DiscountSpecifiedAccountEntry e in invoiceEntries)
			{
				discountAmount += e.DiscountAmount;
			}

			// Paid 900 plus discounts 50 against entries totalling 1000 gives a correction of -50.
			View.SetCorrectionAmount((paidAmount + discountAmount) - accountAmount);
		}
	}
}
