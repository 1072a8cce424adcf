/*
 * Sales order view contract, adding only its own controller.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.App.Logic.Shared;

	public interface ISalesOrderView : ISalesDocumentView
	{
		SalesOrderController Controller { get; }
	}
}
