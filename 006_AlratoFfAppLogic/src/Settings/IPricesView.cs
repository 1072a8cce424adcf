namespace Alrato.Ff.App.Logic.Settings
{
	/// <summary>
	/// Settings page of price lists and units.
	/// </summary>
	public interface IPricesView : IControlView
	{
	}
}
