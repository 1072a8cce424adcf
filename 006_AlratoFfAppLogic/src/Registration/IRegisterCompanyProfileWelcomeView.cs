namespace Alrato.Ff.App.Logic.Registration
{
	/// <summary>
	/// First page of the company registration wizard.
	/// </summary>
	public interface IRegisterCompanyProfileWelcomeView : IControlView
	{
	}
}
