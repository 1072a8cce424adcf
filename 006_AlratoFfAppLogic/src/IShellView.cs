/*
 * Main form contract: a composite form view exposing the shell controller and the controllers for
 * documents, customers, statistics, settings, journals and products, plus a warning message.
 */
namespace Alrato.Ff.App.Logic
{
	using Alrato.Ff.App.Logic.Products;
	using Alrato.Ff.App.Logic.Statistics;
	using Alrato.Ff.App.Logic.Customers;
	using Alrato.Ff.App.Logic.Documents;
	using Alrato.Ff.App.Logic.Journal;
	using Alrato.Ff.App.Logic.Settings;

	public interface IShellView : IFormView, ICompositeView
	{
		ShellController Controller { get; }
		DocumentsController DocumentsController { get; }
		CustomersController CustomersController { get; }
		StatisticsController StatisticsController { get; }
		SettingsController SettingsController { get; }
		JournalsController JournalsController { get; }
		ProductsController ProductsController { get; }

		void SetWarningMessage(string message);
	}
}
