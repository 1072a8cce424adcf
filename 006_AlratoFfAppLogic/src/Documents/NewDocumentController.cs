/*
 * Drives a dialog for choosing the number series of a new sales document. Load fills the view with
 * the company profile's number series for the given usage, preselects the series configured for
 * that document type and sets the caption. OnOk raises Ok with the chosen series, if anyone
 * subscribed, then closes the form; OnCancel closes without raising it.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
    public class NewDocumentController : ControlControllerBase
    {
        public NewDocumentController(INewDocumentView view) : base(view) {}

        public INewDocumentView View
        {
            get { return (INewDocumentView) base.View; }
        }

        public void Load(NumberSeriesType usage, string caption)
        {
            var profile=Context.CompanyProfile;

            View.LoadNumberSeries(profile.NumberSeries,usage);
            // Usages not listed here get no preselected series from this switch.
            switch(usage)
            {
                case NumberSeriesType.CreditNote:
                    View.SetNumberSeries(profile.CreditNoteOptions.NumberSeries);
                    break;
                case NumberSeriesType.DeliveryNote:
                    View.SetNumberSeries(profile.DeliveryNoteOptions.NumberSeries);
                    break;
                case NumberSeriesType.Invoice:
                    View.SetNumberSeries(profile.InvoiceOptions.NumberSeries);
                    break;
                case NumberSeriesType.SalesOrder:
                    View.SetNumberSeries(profile.SalesOrderOptions.NumberSeries);
                    break;
                case NumberSeriesType.Quote:
                    View.SetNumberSeries(profile.QuoteOptions.NumberSeries);
                    break;
                case NumberSeriesType.Reminder:
                    // Reminders take their series from the default reminder terms rather than an
                    // options object.
                    View.SetNumberSeries(profile.DefaultReminderTerms.NumberSeries);
                    break;
            }
            View.SetCaption(caption);
        }

        public event OkHandler Ok;

        public delegate void OkHandler(NumberSeries numberSeries);

        public void OnOk(NumberSeries numberSeries)
        {
            if (Ok != null)
            {
                Ok(numberSeries);
            }
            // The form closes after the handlers run, also when none is attached.
            CloseForm();
        }

        public void OnCancel()
        {
            CloseForm();
        }
    }
}
