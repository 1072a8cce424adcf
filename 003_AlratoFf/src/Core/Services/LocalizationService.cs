/*
 * Supplies localization reference data: nine languages, seven currencies and eight countries. Each
 * property uses a get-or-create pattern. It looks the object up by its code through LookupService,
 * and only when that returns null does it create the object through CreationService or
 * Session.CreateObject. Country getters build on the language and currency getters and reapply
 * localized tax names on every read. EnsureEssentialObjectsAreCreated touches every language so
 * each one exists, then asks VatService for its default VAT setup.
 */
using System.Runtime.CompilerServices;
using DataObjects.NET;
using Alrato.Ff.Core.Entities;
using DataObjects.NET.Attributes;


namespace Alrato.Ff.Core.Services
{
    public abstract class LocalizationService : DataService
    {
        /// <summary>
        /// Resolved from the Session on each access rather than held in a field. NotPersistent
        /// keeps the property out of the stored state; Lookup below works the same way.
        /// </summary>
        [NotPersistent]
        [Transactional(TransactionMode.TransactionRequired)]
        protected CreationService Create
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Session.GetService<CreationService>(); }
        }

        [NotPersistent]
        [Transactional(TransactionMode.TransactionRequired)]
        protected LookupService Lookup
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return Session.GetService<LookupService>(); }
        }

        /// <summary>
        /// Reading each language property runs its get-or-create path. ToString only turns the read
        /// into a statement, and its result is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EnsureEssentialObjectsAreCreated()
        {
            (Danish).ToString();
            (Dutch).ToString();
            (English).ToString();
            (French).ToString();
            (German).ToString();
            (Norwegian).ToString();
            (Polish).ToString();
            (Spanish).ToString();
            (Swedish).ToString();

            // Runs only after all nine language reads have returned.
            Session.GetService<VatService>().EnsureDefaultVatConfiguration();
        }

        /// <summary>
        /// Every currency here follows one pattern. Lookup.Currency is called with the ISO code,
        /// and Create.Currency with code, name, symbol and a flag runs only when the lookup returns
        /// null. A stored currency is therefore neither recreated nor updated by these getters.
        /// </summary>
        public virtual Currency Euro
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Currency("EUR") ?? Create.Currency("EUR", "Euro", "€", true); }
        }

        public virtual Currency Rand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Currency("ZAR") ?? Create.Currency("ZAR", "Rand", "ZAR", true); }
        }

        public virtual Currency UsDollar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Currency("USD") ?? Create.Currency("USD", "US Dollar", "$", true); }
        }

        public virtual Currency CanadianDollar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Currency("CAD") ?? Create.Currency("CAD", "Canadian Dollar", "$", true); }
        }

        public virtual Currency AustralianDollar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Currency("AUD") ?? Create.Currency("AUD", "Australian Dollar", "$", true); }
        }

        public virtual Currency PoundSterling
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Currency("GBP") ?? Create.Currency("GBP", "Pound Sterling", "£", true); }
        }

        public virtual Currency IndianRupee
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Currency("INR") ?? Create.Currency("INR", "Indian Rupee", "INR", true); }
        }

        /// <summary>
        /// Every country getter has one shape. It finds the country by its two-letter code or
        /// creates it with English as the language, its currency and the English culture. It then
        /// calls SetTaxNames whether the country was found or just created, so tax names changed
        /// elsewhere are reset on the next read. Creating a country may also create English and the
        /// currency, since those arguments are read through their getters.
        /// </summary>
        public virtual Country India
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var country = Lookup.Country("in") 
                    ?? Create.Country("in", English, IndianRupee, English.Culture, "India");
                SetTaxNames(country);

                return country;
            }
        }

        public virtual Country Malta
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var country = Lookup.Country("mt")
                    ?? Create.Country("mt", English, Euro, English.Culture, "Malta");
                SetTaxNames(country);

                return country;
            }
        }

        public virtual Country SouthAfrica
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var country = Lookup.Country("za")
                    ?? Create.Country("za", English, Rand, English.Culture, "South Africa");
                SetTaxNames(country);

                return country;
            }
        }

        public virtual Country Canada
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var country = Lookup.Country("ca")
                    ?? Create.Country("ca", English, CanadianDollar, English.Culture, "Canada");
                SetTaxNames(country);
                // Overrides the English tax name after SetTaxNames has written VAT for that
                // culture; placed before SetTaxNames, it would be overwritten. Each read therefore
                // leaves Canada with HST for English.
                country.SetTaxName(English.Culture, "HST");

                return country;
            }
        }

        public virtual Country UnitedStates
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var country = Lookup.Country("us")
                    ?? Create.Country("us", English, UsDollar, English.Culture, "United States");
                SetTaxNames(country);

                return country;
            }
        }

        public virtual Country Australia
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var country = Lookup.Country("au")
                    ?? Create.Country("au", English, AustralianDollar, English.Culture, "Australia");
                SetTaxNames(country);
                // The same override as in Canada: English ends as GST, while the other eight
                // cultures keep the names from SetTaxNames.
                country.SetTaxName(English.Culture, "GST");

                return country;
            }
        }

        public virtual Country UnitedKingdom
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var country = Lookup.Country("gb")
                    ?? Create.Country("gb", English, PoundSterling, English.Culture, "United Kingdom");
                SetTaxNames(country);
                
                return country;
            }
        }

        public virtual Country Ireland
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var country = Lookup.Country("ie")
                    ?? Create.Country("ie", English, Euro, English.Culture, "Ireland");
                SetTaxNames(country);

                return country;
            }
        }

        /// <summary>
        /// Reads all nine language getters, so calling it can create any language still missing.
        /// English and Polish both get VAT, and Danish and Swedish both get Moms.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTaxNames(Country country)
        {
            country.SetTaxName(English.Culture, "VAT");
            country.SetTaxName(German.Culture, "USt.");
            country.SetTaxName(Spanish.Culture, "IVA");
            country.SetTaxName(French.Culture, "TVA");
            country.SetTaxName(Danish.Culture, "Moms");
            country.SetTaxName(Dutch.Culture, "BTW");
            country.SetTaxName(Norwegian.Culture, "MVA");
            country.SetTaxName(Polish.Culture, "VAT");
            country.SetTaxName(Swedish.Culture, "Moms");
        }

        /// <summary>
        /// Languages are created with Session.CreateObject, passing the language's own culture
        /// first and then, as constructor arguments, the en culture and the English name. For
        /// English, both cultures are en.
        /// </summary>
        public virtual Language English
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("en") ?? Session.CreateObject<Language>(Domain.Cultures["en"], new object[] { Domain.Cultures["en"], "English" }); }
        }

        public virtual Language German
        {
            // Only the first culture and the name differ from English; the culture in the argument
            // array stays en for every language.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("de") ?? Session.CreateObject<Language>(Domain.Cultures["de"], new object[] { Domain.Cultures["en"], "German" }); }
        }

        public virtual Language Spanish
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("es") ?? Session.CreateObject<Language>(Domain.Cultures["es"], new object[] { Domain.Cultures["en"], "Spanish" }); }
        }

        public virtual Language French
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("fr") ?? Session.CreateObject<Language>(Domain.Cultures["fr"], new object[] { Domain.Cultures["en"], "French" }); }
        }

        public virtual Language Danish
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("da") ?? Session.CreateObject<Language>(Domain.Cultures["da"], new object[] { Domain.Cultures["en"], "Danish" }); }
        }

        public virtual Language Dutch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("nl") ?? Session.CreateObject<Language>(Domain.Cultures["nl"], new object[] { Domain.Cultures["en"], "Dutch" }); }
        }

        public virtual Language Norwegian
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("no") ?? Session.CreateObject<Language>(Domain.Cultures["no"], new object[] { Domain.Cultures["en"], "Norwegian" }); }
        }

        public virtual Language Polish
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("pl") ?? Session.CreateObject<Language>(Domain.Cultures["pl"], new object[] { Domain.Cultures["en"], "Polish" }); }
        }

        public virtual Language Swedish
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Lookup.Language("sv") ?? Session.CreateObject<Language>(Domain.Cultures["sv"], new object[] { Domain.Cultures["en"], "Swedish" }); }
        }
    }
}
