/*
 * VAT zone view contract: its controller, the selected VatZone, and loading zones from a string
 * query.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    public interface IVatZonesView : IControlView
    {
		VatZonesController Controller { get; }
		Alrato.Ff.Core.Entities.VatZone SelectedVatZone { get; }

		void LoadVatZones(string query);
    }
}
