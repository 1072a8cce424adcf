/*
 * Contract for the customers area, exposing the journal, search list, details, defaults and
 * create-customer controllers hosted inside it.
 */
namespace Alrato.Ff.App.Logic.Customers
{
	using Alrato.Ff.App.Logic.Journal;
	using Alrato.Ff.App.Logic.Shared;


	public interface ICustomersView : IControlView
	{
		TurnoverJournalController Turnover { get; }
		AccountEntriesController Account { get; }
		DocumentsJournalController Journal { get; }
		CustomerSearchListController SearchList {get;}
		CustomerDetailsController CustomerDetails { get; }
		CustomerDefaultsController CustomerDefaults { get; }
		CreateCustomerController CreateCustomer { get; }

		/// <summary>
		/// Read-write, so the view's editable state can be both queried and switched.
		/// </summary>
		bool IsEditable { get; set; }
		void HideCreateCustomer();
	}
}
