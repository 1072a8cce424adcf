/*
 * Editor contract that binds one EmailTemplate and accepts template functions registered by name
 * and caption.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
	public interface IEditEmailTemplateView : IControlView
	{
		void SetDataBinding(EmailTemplate emailTemplate);
		void RegisterTemplateFunction(string functionName, string caption);
	}
}
