/*
 * VAT group view contract: its controller, the selected VatGroup, and loading groups from a string
 * query.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    public interface IVatGroupsView : IControlView
    {
		VatGroupsController Controller { get; }
		Alrato.Ff.Core.Entities.VatGroup SelectedVatGroup { get; }

		void LoadVatGroups(string query);
    }
}
