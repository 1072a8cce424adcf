/*
 * E-mail template list contract: load a collection, select one EmailTemplate, and switch deletion
 * on or off with a bool.
 */
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
	public interface IEmailTemplateListView : IControlView
	{
		void LoadList(DataObjectCollection<EmailTemplate> collection);
		void SelectEmailTemplate(EmailTemplate reminderTerms);
		void SetAllowDelete(bool allowDelete);
	}
}
