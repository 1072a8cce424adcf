/*
 * View contract that pairs an e-mail template list controller with an editor controller.
 */
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
	public interface IEmailTemplateView : IControlView
	{
		EmailTemplateListController List { get; }
		EditEmailTemplateController Editor { get; }
	}
}
