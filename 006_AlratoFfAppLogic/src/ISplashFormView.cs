/*
 * Splash form contract that reports state text and can be closed.
 */
namespace Alrato.Ff.App.Logic
{
	public interface ISplashFormView : IFormView
	{
		void ReportState(string state);

		void CloseForm();
	}
}
