using System.Collections.Generic;
using Alrato.Ff.Core.Entities;
using PerpetuumSoft.Reporting.DOM;
using Document = PerpetuumSoft.Reporting.DOM.Document;

namespace Alrato.Ff.Core.Reporting
{
	/// <summary>
	/// Represents report context for journal report.
	/// </summary>
	public class JournalReportContext : ReportContext
	{
		private readonly CompanyProfile companyProfile;

		/// <summary>
		/// Initializes a new instance of the <see cref="JournalReportContext"/> class.
		/// </summary>
		/// <param name="template">Report template.</param>
		/// <param name="companyProfile">Company profile.</param>
		/// <param name="vouchers">Reported vouchers list.</param>
		public JournalReportContext(Document template, CompanyProfile companyProfile, List<Voucher> vouchers)
			: base(companyProfile.Session, template, companyProfile.BaseCurrency)
		{
			if (vouchers == null)
				throw new System.ArgumentNullException("vouchers");

			Vouchers = vouchers;
			this.companyProfile = companyProfile;
			// Registers the same list instance under "vouchers"; later changes to the list are
			// seen by the report.
			ReportManager.DataSources.Add("vouchers", Vouchers);
		}

		/// <summary>
		/// Gets the current company profile.
		/// </summary>
		/// <value>Company profile.</value>
		public CompanyProfile CompanyProfile
		{
			get { return companyProfile; }
		}

		/// <summary>
		/// Gets the current context.
		/// </summary>
		/// <value>Current context.</value>
		public new static JournalReportContext Current
		{
			// Returns null when the current context is not a journal context.
			get { return ReportContext.Current as JournalReportContext; }
		}

		/// <summary>
		/// Gets vouchers list.
		/// </summary>
		/// <value>Vouchers list.</value>
		public List<Voucher> Vouchers { get; private set; }
	}
}
