/*
 * VAT code reference view contract: its controller, the selected VatCodeReference, loading
 * references from a string query, and loading a Country's settings.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    public interface IVatCodeReferencesView : IControlView
    {
        VatCodeReferencesController Controller { get; }
		Alrato.Ff.Core.Entities.VatCodeReference SelectedVatCodeReference { get; }

		void LoadVatCodeReferences(string query);
		void LoadCountrySettings(Alrato.Ff.Core.Entities.Country country);
    }
}
