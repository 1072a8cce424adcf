/*
 * Top-level settings view contract, composite like the company info view. It exposes get-only
 * controllers for company info, number series, document layout, document options, VAT, prices and
 * general settings.
 */
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface ISettingsView : IControlView, ICompositeView
    {
        CompanyInfoController CompanyInfo { get; }
        NumberSeriesController NumberSeries { get; }
		DocumentLayoutController DocumentLayout { get; }
		DocumentOptionsController DocumentOptions { get; }
		VatController Vat { get; }
		PricesController Prices { get; }
		GeneralController General { get; }
    }
}
