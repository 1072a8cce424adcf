/*
 * Registration step view exposing a list of available license templates.
 */
namespace Alrato.Ff.App.Logic.Registration
{
	using Alrato.Ff.App.Logic.Shared;

	public interface IRegisterLicenseAvailableTemplatesView : IControlView
	{
		AvailableLicenseTemplatesController List { get; }
	}
}
