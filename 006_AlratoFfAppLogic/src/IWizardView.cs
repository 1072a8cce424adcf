/*
 * Wizard frame contract. It shows a given page view, sets the text and enabled state of Back,
 * Next, Finish and Cancel, and picks which of them is the default button.
 */
namespace Alrato.Ff.App.Logic
{
	public interface IWizardView : IControlView
	{
		WizardController Controller { get;}
		void ShowView(IControlView view);
		void MakeNextDefault();
		void MakeBackDefault();
		void MakeCancelDefault();
		void MakeFinishDefault();
		void SetBack(string text, bool enabled);
		void SetNext(string text, bool enabled);
		void SetFinish(string text, bool enabled);
		void SetCancel(string text, bool enabled);
	}
}
