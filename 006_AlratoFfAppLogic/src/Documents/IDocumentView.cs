/*
 * Base contract for document views. It extends the voucher view with messages, an address chooser,
 * status, number and lock state, country and company profile lists, PDF export and registered
 * actions.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.App.Api;
	using Alrato.Ff.App.Logic.Shared;
	using Alrato.Ff.Core.Entities;

	public interface IDocumentView : IVoucherView
	{
		DocumentMessagesController Messages { get; }
		AddressChooserController AddressChooser { get; }
		/// <summary>
		/// Declared new, so callers through this interface get a DocumentController instead of the
		/// voucher-level controller.
		/// </summary>
		new DocumentController Controller { get; }
		void SetStatus(Alrato.Ff.Core.Entities.DocumentStatus status);
		void SetNumber(int? number);
		void SetLocked(bool isLocked);
		void LoadCountryRelatedLists(Country country);
		void LoadCompanyProfileRelatedLists(CompanyProfile companyProfile);
		bool ExportPdf(string suggestedFileName, out string fileName);
		void SetDocumentLayoutType(DocumentLayoutTypes types);
		void RegisterAction(IAction action);
	}
}
