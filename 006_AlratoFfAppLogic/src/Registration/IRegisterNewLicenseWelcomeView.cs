namespace Alrato.Ff.App.Logic.Registration
{
	/// <summary>
	/// First page of the new licence wizard.
	/// </summary>
	public interface IRegisterNewLicenseWelcomeView : IControlView
	{
	}
}
