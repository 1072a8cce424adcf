/*
 * VAT code view contract: its controller, the selected VatCode, and loading codes from a string
 * query.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    public interface IVatCodesView : IControlView
    {
		VatCodesController Controller { get; }
		Alrato.Ff.Core.Entities.VatCode SelectedVatCode { get; }

		void LoadVatCodes(string query);
    }
}
