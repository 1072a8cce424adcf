/*
 * Editor contract for ReminderTerms. Besides binding and template function registration, it loads
 * company profile data and that profile's document layouts of the given types, and it accepts a
 * currency format string with a normal and a detailed edit mask.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
	public interface IEditReminderTermsView : IControlView
	{
		void SetDataBinding(ReminderTerms reminderTerms);
		void LoadCompanyProfileData(CompanyProfile companyProfile);
		void RegisterTemplateFunction(string functionName, string caption);
		void LoadDocumentLayouts(CompanyProfile companyProfile, DocumentLayoutTypes types);
		void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed);
	}
}
