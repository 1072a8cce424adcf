/*
 * Address chooser contract: fill a list from a QueryResult, load or edit a single Address, hide or
 * clear the editor, set a read-only flag and load VAT zones for a Country.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IAddressChooserView : IControlView
    {
		void SetAddressList(DataObjects.NET.QueryResult addresses);
		void LoadAddress(Address address);
		void ShowEdit(Address address);
		void HideEdit();
		bool ReadOnly { get; set; }
		void LoadVatZones(Country country);
    	void ClearEditor();
		void LoadFromAddress(Address address);
    }
}
