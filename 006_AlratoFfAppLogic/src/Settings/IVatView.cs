namespace Alrato.Ff.App.Logic.Settings
{
	/// <summary>
	/// Settings page of VAT zones, groups, codes and their references.
	/// </summary>
	public interface IVatView : IControlView
	{
	}
}
