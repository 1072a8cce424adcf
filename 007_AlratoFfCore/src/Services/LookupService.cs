using System;
using System.Collections.Generic;
using DataObjects.NET;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.Core.Services
{
	/// <summary>
	/// Encapsulates functionality related to retrieving entities from the database.
	/// </summary>
	public abstract class LookupService : DataService
	{
		// Cache variables
		static readonly Dictionary<string, long> countriesByCodeCache = new Dictionary<string, long>(5);
		static readonly Dictionary<string, long> currenciesByCodeCache = new Dictionary<string, long>(5);
		static readonly Dictionary<string, long> languagesByCultureCache = new Dictionary<string, long>(5);

		/// <summary>
		/// Returns the unit from the given company profile by its code.
		/// </summary>
		public virtual Unit Unit(CompanyProfile companyProfile, string code)
		{
			if (companyProfile == null)
			{
				throw new ArgumentNullException("companyProfile");
			}
			// A null or empty code gives null without querying or creating a unit.
			if (string.IsNullOrEmpty(code))
			{
				return null;
			}
			Query q = companyProfile.Units.CreateQuery("Select Unit Where {Code} = @code");
			q.Parameters.Add("@code", code);
			// Execute(1) fetches at most one row, so with duplicate codes an arbitrary match is
			// returned.
			QueryResult res = q.Execute(1);
			if (res.Count == 0)
			{
				// A missing unit is created on demand, so this lookup can write to the database.
				return Session.GetService<CreationService>().Unit(companyProfile.Units, code);
			}
			return (Unit) res[0];
		}

		/// <summary>
		/// Returns the product from the given company profile by its code.
		/// </summary>
		public virtual Product Product(CompanyProfile cp, string code)
		{
			if (cp == null)
			{
				throw new ArgumentNullException("cp");
			}
			// Unlike Unit, a missing product is not created; null is returned.
			Query q = Session.CreateQuery("Select Product Where {CompanyProfile} = @cp and {Code} = @code");
			q.Parameters.Add("@cp", cp.ID);
			q.Parameters.Add("@code", code);
			QueryResult res = q.Execute(1);
			return res.Count == 0 ? null : (Product) res[0];
		}

		/// <summary>
		/// Returns a country by its code
		/// </summary>
		/// <seealso cref="Alrato.Ff.Core.Entities.Country"/>
		public virtual Country Country(string countryCode)
		{
			// The caches are static and shared by every session, so access is serialised per
			// dictionary. Only IDs are cached, and each call reloads the object through the
			// current session.
			lock (countriesByCodeCache)
			{
				// A null code throws ArgumentNullException from the dictionary.
				if (!countriesByCodeCache.ContainsKey(countryCode))
				{
					Query q = Session.CreateQuery();
					q.Text = "Select Country WHERE {CountryCode} = @countryCode";
					q.Parameters.Add("@countryCode", countryCode);
					QueryResult res = q.Execute(1);
					if (res.Count == 0)
					{
						// Misses are not cached, so an unknown code is queried again on every
						// call.
						return null;
					}
					countriesByCodeCache.Add(countryCode, res[0].ID);
				}
				// If the cached country was deleted after caching, the stale ID is still used
				// here.
				return (Country)Session[countriesByCodeCache[countryCode]];
			}
		}

		/// <summary>
		/// Returns a currency by its iso code
		/// </summary>
		/// <seealso cref="Alrato.Ff.Core.Entities.Currency"/>
		public virtual Currency Currency(string isoCode)
		{
			// Same ID caching and locking as Country, keyed by ISO code.
			lock (currenciesByCodeCache)
			{
				if (!currenciesByCodeCache.ContainsKey(isoCode))
				{
					Query q = Session.CreateQuery();
					q.Text = "Select Currency WHERE {IsoCode} = @isoCode";
					q.Parameters.Add("@isoCode", isoCode);
					QueryResult res = q.Execute(1);
					if (res.Count == 0)
					{
						return null;
					}
					currenciesByCodeCache.Add(isoCode, res[0].ID);
				}
				return (Currency)Session[currenciesByCodeCache[isoCode]];
			}
		}

		/// <summary>
		/// Returns a language by its code
		/// </summary>
		/// <seealso cref="Alrato.Ff.Core.Entities.Language"/>
		public virtual Language Language(string culture)
		{
			// Same ID caching and locking as Country, keyed by culture name.
			lock (languagesByCultureCache)
			{
				if (!languagesByCultureCache.ContainsKey(culture))
				{
					Query q = Session.CreateQuery();
					q.Text = "Select Language WHERE {CultureName} = @cultureName";
					q.Parameters.Add("@cultureName", culture);
					QueryResult res = q.Execute(1);
					if (res.Count == 0)
					{
						return null;
					}
					languagesByCultureCache.Add(culture, res[0].ID);
				}
				return (Language)Session[languagesByCultureCache[culture]];
			}
		}

		/// <summary>
		/// Returns a CompanyProfile by its customer number
		/// </summary>
		/// <seealso cref="Alrato.Ff.Core.Entities.CompanyProfile"/>
		public virtual CompanyProfile CompanyProfile(int customerNumber)
		{
			Query q = Session.CreateQuery("Select CompanyProfile Where {Number} = @customerNumber");
			q.Parameters.Add("@customerNumber", customerNumber);
			// Execute() without a limit loads every match, and only the first is used.
			QueryResult res = q.Execute();
			if (res.Count != 0)
			{
				return (CompanyProfile) res[0];
			}
			return null;
		}

		/// <summary>
		/// Returns a document by its number
		/// </summary>
		/// <seealso cref="Alrato.Ff.Core.Entities.Document"/>
		public virtual Document Document(CompanyProfile companyProfile, Type documentType, int number)
		{
			if (companyProfile == null)
			{
				throw new ArgumentNullException("companyProfile");
			}
			// The type must derive from Document; its mapped type name is built into the query
			// text.
			if (!typeof (Document).IsAssignableFrom(documentType))
			{
				throw new ArgumentException("documentType is not a valid type");
			}
			// Searches only within this company profile's vouchers, so document numbers are looked
			// up per company.
			Query q = companyProfile.Vouchers.CreateQuery("Select " + Domain.Types[documentType].DbName + " Where {Number} = @number");
			q.Parameters.Add("@number", number);
			QueryResult res = q.Execute();
			if (res.Count != 0)
			{
				return (Document) res[0];
			}
			return null;
		}

		/// <summary>
		/// Returns the number series that match the given document type
		/// </summary>
		public virtual NumberSeries NumberSeries(CompanyProfile companyProfile, NumberSeriesType usage)
		{
			if (companyProfile == null)
			{
				throw new ArgumentNullException("companyProfile");
			}
			// Returns the first series in collection order that allows the usage, or null if none
			// does.
			foreach (NumberSeries ns in companyProfile.NumberSeries)
			{
				if (ns.AllowUsage(usage))
				{
					return ns;
				}
			}
			return null;
		}
	}
}
