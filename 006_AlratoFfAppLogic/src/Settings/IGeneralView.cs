/*
 * View contract with one parameterless command, ActivateEmailTemplatesView.
 */
namespace Alrato.Ff.App.Logic.Settings
{
	public interface IGeneralView : IControlView
	{
		void ActivateEmailTemplatesView();
	}
}
