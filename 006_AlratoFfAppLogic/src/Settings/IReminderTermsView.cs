/*
 * View contract that pairs a reminder terms list controller with an editor controller.
 */
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
	public interface IReminderTermsView : IControlView
	{
		ReminderTermsListController List { get; }
		EditReminderTermsController Editor { get; }
	}
}
