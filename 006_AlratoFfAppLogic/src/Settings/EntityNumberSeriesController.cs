/*
 * Lists the company profile's number series that allow one usage and lets the user choose the
 * default for that usage. Setting NumberSeriesUsage reloads at once from Context.CompanyProfile. A
 * company-profile load reloads only when the usage is not None. LoadNumberSeries reads the current
 * default from the same profile property that OnChangeDefaultNumber writes. A new usage therefore
 * needs a matching case in both switches.
 */
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for <see cref="CompanyProfile.NumberSeries"/> control.
  /// </summary>
  public class EntityNumberSeriesController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="EntityNumberSeriesController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public EntityNumberSeriesController(IEntityNumberSeriesView view) : base(view) {}

    /// <summary>
    /// Usage that drives both the filtering and which default property is read and written.
    /// </summary>
    private NumberSeriesType numberSeriesUsage;
    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IEntityNumberSeriesView View { get { return (IEntityNumberSeriesView) base.View; } }

    /// <summary>
    /// Sets or gets usage of controlled number series.
    /// </summary>
    public NumberSeriesType NumberSeriesUsage {
      get { return numberSeriesUsage; }
      // The setter reloads at once, so Context.CompanyProfile must already be set when the usage
      // is assigned.
      set { numberSeriesUsage = value; LoadNumberSeries(Context.CompanyProfile); }
    }

    /// <summary>
    /// Creates a new <see cref="CompanyProfile.NumberSeries">number series</see> instance and returns it.
    /// </summary>
    /// <returns>Number series instance.</returns>
    public NumberSeries CreateNew()
    {
      // The new series has an empty name and the current usage and is created against the
      // company's NumberSeries collection.
      return Create.NumberSeries(Context.CompanyProfile.NumberSeries, string.Empty, NumberSeriesUsage);
    }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      base.OnLoadCompanyProfile(companyProfile);
      // A usage of None skips loading on profile load, although the setter loads for any value.
      if (NumberSeriesUsage != NumberSeriesType.None)
      {
        LoadNumberSeries(companyProfile);
      }
    }

    private void LoadNumberSeries(CompanyProfile cp)
    {
      // The QueryResult belongs to the current Session and gets only the series whose AllowUsage
      // accepts the usage.
      QueryResult source = new QueryResult(Session);
      foreach (NumberSeries number in cp.NumberSeries)
      {
        if (number.AllowUsage(NumberSeriesUsage))
        {
          source.Add(number);
        }
      }

      View.LoadNumberSeries(source);
      View.SetNumberSeriesUsage(cp, NumberSeriesUsage);

      // A usage with no case here, such as None, loads the list but sets no default.
      switch (NumberSeriesUsage)
      {
        case NumberSeriesType.CreditNote:
          View.SetDefaultNumberSeries(cp.CreditNoteOptions.NumberSeries);
          break;
        case NumberSeriesType.DeliveryNote:
          View.SetDefaultNumberSeries(cp.DeliveryNoteOptions.NumberSeries);
          break;
        case NumberSeriesType.Invoice:
          View.SetDefaultNumberSeries(cp.InvoiceOptions.NumberSeries);
          break;
        case NumberSeriesType.SalesOrder:
          View.SetDefaultNumberSeries(cp.SalesOrderOptions.NumberSeries);
          break;
        case NumberSeriesType.Quote:
          View.SetDefaultNumberSeries(cp.QuoteOptions.NumberSeries);
          break;
        case NumberSeriesType.Customer:
          View.SetDefaultNumberSeries(cp.CustomerNumberSeries);
          break;
        case NumberSeriesType.Payment:
          View.SetDefaultNumberSeries(cp.PaymentNumberSeries);
          break;
        case NumberSeriesType.Reminder:
          View.SetDefaultNumberSeries(cp.DefaultReminderTerms.NumberSeries);
          break;
        case NumberSeriesType.Correction:
          View.SetDefaultNumberSeries(cp.CorrectionNumberSeries);
          break;
        case NumberSeriesType.CashDiscount:
          View.SetDefaultNumberSeries(cp.CashDiscountNumberSeries);
					break;
      }
    }

    public void OnChangeDefaultNumber(NumberSeries numberSeries)
    {
      // A null selection is ignored, so the current default stays.
      if (numberSeries==null) {
        return;
      }
      CompanyProfile cp = Context.CompanyProfile;
      // Each case writes the same property that LoadNumberSeries reads for that usage.
      switch (NumberSeriesUsage)
      {
        case NumberSeriesType.CreditNote:
          cp.CreditNoteOptions.NumberSeries = numberSeries;
          break;
        case NumberSeriesType.DeliveryNote:
          cp.DeliveryNoteOptions.NumberSeries = numberSeries;
          break;
        case NumberSeriesType.Invoice:
          cp.InvoiceOptions.NumberSeries = numberSeries;
          break;
        case NumberSeriesType.SalesOrder:
          cp.SalesOrderOptions.NumberSeries = numberSeries;
          break;
        case NumberSeriesType.Quote:
          cp.QuoteOptions.NumberSeries = numberSeries;
          break;
        case NumberSeriesType.Customer:
          cp.CustomerNumberSeries = numberSeries;
          break;
        case NumberSeriesType.Reminder:
          cp.DefaultReminderTerms.NumberSeries = numberSeries;
          break;
        case NumberSeriesType.Payment:
          cp.PaymentNumberSeries = numberSeries;
          break;
        case NumberSeriesType.Correction:
          cp.CorrectionNumberSeries = numberSeries;
          break;
        case NumberSeriesType.CashDiscount:
          cp.CashDiscountNumberSeries = numberSeries;
					break;
      }
    }
  }
}
