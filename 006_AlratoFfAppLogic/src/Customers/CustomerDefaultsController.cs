/*
 * Controller for a customer defaults view that passes one customer on to its seven document option
 * sub-views: credit notes, delivery notes, prices, VAT, invoices, quotes and sales orders.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Customers
{
	public class CustomerDefaultsController : ControlControllerBase
	{
        public CustomerDefaultsController(ICustomerDefaultsView view) : base(view)
		{
		}

        public ICustomerDefaultsView View
        {
            get { return (ICustomerDefaultsView) base.View; }
        }

        private Customer customer;
        public Customer Customer
        {
            get { return customer; }
            // There is no equality check, so assigning the same customer pushes it again;
            // assigning null clears every sub-view.
            set
            {
                customer = value;
                View.CreditNoteOptions.Customer = customer;
                View.DeliveryNoteOptions.Customer = customer;
                View.DocumentPriceOptions.Customer = customer;
                View.DocumentVatOptions.Customer = customer;
                View.InvoiceOptions.Customer = customer;
                View.QuoteOptions.Customer = customer;
                View.SalesOrderOptions.Customer = customer;
            }
        }
	}
}
