namespace Alrato.Ff.App.Logic.Settings
{
	/// <summary>
	/// Default options of sales orders.
	/// </summary>
	public interface ISalesOrderOptionsView : IDocumentOptionsBaseView
	{
	}
}
