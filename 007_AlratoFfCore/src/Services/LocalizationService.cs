/*
 * Looks up or creates the standard languages, currencies and countries. Each getter asks
 * LookupService for its code and, when that returns null, creates and returns a new object, so the
 * first read of a property can create data. Country getters read their language and currency
 * getters as arguments, which may create those first. EnsureEssentialObjectsAreCreated touches the
 * three languages for this side effect, then asks VatService for its default configuration.
 */
using DataObjects.NET;
using DataObjects.NET.Attributes;

using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.Core.Services
{
	public abstract class LocalizationService : DataService
	{
		/// <summary>
		/// Resolved from the Session on every access, and marked not persistent with transactions
		/// disabled.
		/// </summary>
		[NotPersistent]
		[Transactional(TransactionMode.Disabled)]
		protected CreationService Create
		{
			get { return Session.GetService<CreationService>(); }
		}

		[NotPersistent]
		[Transactional(TransactionMode.Disabled)]
		protected LookupService Lookup
		{
			get { return Session.GetService<LookupService>(); }
		}

		public virtual void EnsureEssentialObjectsAreCreated()
		{
            // ToString only forces each getter to run, which creates any missing language.
            English.ToString();
            German.ToString();
            Spanish.ToString();

			// make sure VAT is configured
			Session.GetService<VatService>().EnsureDefaultVatConfiguration();
		}

		public virtual Currency Euro
		{
			get { return Lookup.Currency("EUR") ?? Create.Currency("EUR", "Euro", "€", true); }
		}

		public virtual Currency Rand
		{
			get { return Lookup.Currency("ZAR") ?? Create.Currency("ZAR", "Rand", "ZAR", true); }
		}

		public virtual Currency UsDollar
		{
			get { return Lookup.Currency("USD") ?? Create.Currency("USD", "US Dollar", "$", true); }
		}

		public virtual Currency CanadianDollar
		{
			get { return Lookup.Currency("CAD") ?? Create.Currency("CAD", "Canadian Dollar", "$", true); }
		}

		public virtual Currency AustralianDollar
		{
			get { return Lookup.Currency("AUD") ?? Create.Currency("AUD", "Australian Dollar", "$", true); }
		}

		public virtual Currency PoundSterling
		{
			get { return Lookup.Currency("GBP") ?? Create.Currency("GBP", "Pound Sterling", "£", true); }
		}

		public virtual Country SouthAfrica
		{
			// The "za" country is built with English and Rand, and their getters may create them
			// within the same call.
			get { return Lookup.Country("za") ?? Create.Country("za", English, Rand, English.Culture, "South Africa"); }
		}

		public virtual Country Canada
		{
			get { return Lookup.Country("ca") ?? Create.Country("ca", English, CanadianDollar, English.Culture, "Canada"); }
		}

		public virtual Country UnitedStates
		{
			get { return Lookup.Country("us") ?? Create.Country("us", English, UsDollar, English.Culture, "United States"); }
		}

		public virtual Country Australia
		{
			get { return Lookup.Country("au") ?? Create.Country("au", English, AustralianDollar, English.Culture, "Australia"); }
		}

		public virtual Country UnitedKingdom
		{
			get { return Lookup.Country("gb") ?? Create.Country("gb", English, PoundSterling, English.Culture, "United Kingdom"); }
		}

		public virtual Country Ireland
		{
			get { return Lookup.Country("ie") ?? Create.Country("ie", English, Euro, English.Culture, "Ireland"); }
		}

		public virtual Language English
		{
			// Each language is created with the culture for its own code, plus arguments holding
			// the "en" culture and an English display name; German and Spanish follow the same
			// pattern.
			get { return Lookup.Language("en") ?? Session.CreateObject<Language>(Domain.Cultures["en"], new object[] { Domain.Cultures["en"], "English" }); }
		}

		public virtual Language German
		{
			get { return Lookup.Language("de") ?? Session.CreateObject<Language>(Domain.Cultures["de"], new object[] { Domain.Cultures["en"], "German" }); }
		}

		public virtual Language Spanish
		{
			get { return Lookup.Language("es") ?? Session.CreateObject<Language>(Domain.Cultures["es"], new object[] { Domain.Cultures["en"], "Spanish" }); }
		}
	}
}
