/*
 * Fetches four named security containers from the data-layer security service when the service is
 * created, and exposes each through a read-only property. The properties simply return the fields,
 * so they are null until OnCreate has run.
 */
using DataObjects.NET;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Services
{
	/// <summary>
	/// Security service.
	/// </summary>
	public abstract class SecurityService : DataService
	{
		/// <summary>
		/// SecurityContainer for CompanyProfile.
		/// </summary>
		protected SecurityContainer companyProfileContainer;
		/// <summary>
		/// SecurityContainer for FsAccount.
		/// </summary>
		protected SecurityContainer fsAccountContainer;
		/// <summary>
		/// The country and currency containers, like the two above, are assigned only in OnCreate.
		/// </summary>
		protected SecurityContainer countryContainer;
		protected SecurityContainer currencyContainer;

		/// <summary>
		/// SecurityContainer for Country.
		/// </summary>
		[Transactional(TransactionMode.Default)]
		public virtual SecurityContainer CountryContainer
		{
			get { return countryContainer; }
		}

		/// <summary>
		/// SecurityContainer for Currency.
		/// </summary>
		[Transactional(TransactionMode.Default)]
		public virtual SecurityContainer CurrencyContainer
		{
			get { return currencyContainer; }
		}

		/// <summary>
		/// SecurityContainer for CompanyProfile.
		/// </summary>
		[Transactional(TransactionMode.Default)]
		public virtual SecurityContainer CompanyProfileContainer
		{
			get { return companyProfileContainer; }
		}

		/// <summary>
		/// SecurityContainer for FsAccount.
		/// </summary>
		[Transactional(TransactionMode.Default)]
		public SecurityContainer FsAccountContainer
		{
			get { return fsAccountContainer; }
		}

        protected override void OnCreate()
        {
            // The data-layer SecurityService is a different class from this one despite sharing
            // its name, and it supplies the containers by name.
            Alrato.Data.Services.SecurityService sS = (Alrato.Data.Services.SecurityService)Session.GetService(typeof(Alrato.Data.Services.SecurityService));
            countryContainer = sS.GetSecurityContainer("CountryContainer");
            currencyContainer = sS.GetSecurityContainer("CurrencyContainer");
            companyProfileContainer = sS.GetSecurityContainer("CompanyProfiles");
            fsAccountContainer = sS.GetSecurityContainer("FsAccounts");
            // The base OnCreate runs only after all four fields are assigned.
            base.OnCreate();
        }
	}
}
