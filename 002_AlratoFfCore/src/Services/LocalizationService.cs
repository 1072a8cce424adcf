/*
 * Supplies the core languages, currencies and countries as get-or-create properties. Each getter
 * looks the object up by code through LookupService and, when nothing is found, creates it through
 * CreationService or the session. Country getters pull in their currency and the English language,
 * then rewrite the country's tax names for nine cultures on every read.
 * EnsureEssentialObjectsAreCreated touches every language property so each one exists, then calls
 * VatService for the default VAT configuration. Countries and currencies are created only when
 * their properties are read.
 */
using System.Runtime.CompilerServices;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.Core.Services
{
  /// <summary>
  /// Nothing is cached in fields. Each property access repeats its lookup against the current
  /// session.
  /// </summary>
  public abstract class LocalizationService : DataService
  {

   /// <summary>
   /// Resolved from the session on each access. It is marked not persistent, so it is not stored
   /// with the service.
   /// </summary>
   [Transactional(TransactionMode.Disabled)]
    [NotPersistent]
    protected CreationService Create
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Session.GetService<CreationService>(); }
    }

    [Transactional(TransactionMode.Disabled)]
    [NotPersistent]
    protected LookupService Lookup
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Session.GetService<LookupService>(); }
    }

    /// <summary>
    /// Touches the nine languages in turn so that any missing one is created, then calls the VAT
    /// service last.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void EnsureEssentialObjectsAreCreated()
    {
        // ToString only forces the getter to run; the returned text is discarded.
        this.Danish

            .ToString();

        this.Dutch

            .ToString();

        this.English

            .ToString();

        this.French

            .ToString();

        this.German

            .ToString();

        this.Norwegian

            .ToString();

        this.Polish

            .ToString();

        this.Spanish

            .ToString();

        this.Swedish

            .ToString();

       Session.GetService<VatService>().EnsureDefaultVatConfiguration();

    }

    /// <summary>
    /// Creation runs only when Lookup.Currency("EUR") returns null. Malta and Ireland both take
    /// their currency from this property.
    /// </summary>
    public virtual Currency Euro
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Lookup.Currency("EUR") ?? Create.Currency("EUR", "Euro", "€", true); }
    }

        /// <summary>
        /// Used only by SouthAfrica. Like INR, it passes its code as the symbol argument.
        /// </summary>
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
    /// Whether the country already exists or is newly created, it passes through SetTaxNames on
    /// every read. Any tax name edited for those nine cultures is therefore overwritten whenever
    /// India is read. A new country gets English as its language, the rupee as its currency and the
    /// name India under the English culture.
    /// </summary>
    public virtual Country India
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var country = Lookup.Country("in") ?? Create.Country("in", English, IndianRupee, new object[] { English.Culture, "India" });
        SetTaxNames(country);
        return country;
      }
    }

    public virtual Country Malta
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var country = Lookup.Country("mt") ?? Create.Country("mt", English, Euro, new object[] { English.Culture, "Malta" });
        SetTaxNames(country);
        return country;
      }
    }

    public virtual Country SouthAfrica
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var country = Lookup.Country("za") ?? Create.Country("za", English, Rand, new object[] { English.Culture, "South Africa" });
        SetTaxNames(country);
        return country;
      }
    }

    /// <summary>
    /// SetTaxNames must run first. It writes VAT for the English culture, and the next line
    /// replaces that with HST, leaving the other eight cultures as set.
    /// </summary>
    public virtual Country Canada
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var country = Lookup.Country("ca") ?? Create.Country("ca", English, CanadianDollar, new object[] { English.Culture, "Canada" });
        SetTaxNames(country);
        country.SetTaxName(English.Culture, "HST");
        return country;
      }
    }

    public virtual Country UnitedStates
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var country = Lookup.Country("us") ?? Create.Country("us", English, UsDollar, new object[] { English.Culture, "United States" });
        SetTaxNames(country);
        return country;
      }
    }

    public virtual Country Australia
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var country = Lookup.Country("au") ?? Create.Country("au", English, AustralianDollar, new object[] { English.Culture, "Australia" });
        SetTaxNames(country);
        // Replaces the English VAT written by SetTaxNames, in the same order as Canada.
        country.SetTaxName(English.Culture, "GST");
        return country;
      }
    }

    public virtual Country UnitedKingdom
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var country = Lookup.Country("gb") ?? Create.Country("gb", English, PoundSterling, new object[] { English.Culture, "United Kingdom" });
        SetTaxNames(country);
        return country;
      }
    }

    public virtual Country Ireland
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var country = Lookup.Country("ie") ?? Create.Country("ie", English, Euro, new object[] { English.Culture, "Ireland" });
        SetTaxNames(country);
        return country;
      }
    }

    /// <summary>
    /// Writes one tax name per language culture. Reading each language property can create that
    /// language, so calling this for any country also makes sure all nine languages exist. English
    /// and Polish both get VAT; Danish and Swedish both get Moms.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetTaxNames(Country country)
    {
      country.SetTaxName(English.Culture, "VAT");
      country.SetTaxName(German. Culture, "USt.");
      country.SetTaxName(Spanish.Culture, "IVA");
      country.SetTaxName(French. Culture, "TVA");
      country.SetTaxName(Danish. Culture, "Moms");
      country.SetTaxName(Dutch.  Culture, "BTW");
      country.SetTaxName(Norwegian.Culture, "MVA");
      country.SetTaxName(Polish.Culture, "VAT");
      country.SetTaxName(Swedish.Culture, "Moms");
    }

    /// <summary>
    /// English uses the "en" culture both as the object's culture and as the culture of its display
    /// name.
    /// </summary>
    public virtual Language English
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("en");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["en"], new object[] { Domain.Cultures["en"], "English" });
        return language;
      }
    }

    /// <summary>
    /// Created under the German culture but named in English: the arguments pair
    /// Domain.Cultures["en"] with "German". Each language below follows the same pattern with its
    /// own culture code.
    /// </summary>
    public virtual Language German
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("de");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["de"], new object[] { Domain.Cultures["en"], "German" });
        return language;
      }
    }

    public virtual Language Spanish
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("es");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["es"], new object[] { Domain.Cultures["en"], "Spanish" });
        return language;
      }
    }

    public virtual Language French
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("fr");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["fr"], new object[] { Domain.Cultures["en"], "French" });
        return language;
      }
    }

    public virtual Language Danish
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("da");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["da"], new object[] { Domain.Cultures["en"], "Danish" });
        return language;
      }
    }

    public virtual Language Dutch
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("nl");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["nl"], new object[] { Domain.Cultures["en"], "Dutch" });
        return language;
      }
    }

    public virtual Language Norwegian
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("no");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["no"], new object[] { Domain.Cultures["en"], "Norwegian" });
        return language;
      }
    }

    public virtual Language Polish
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("pl");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["pl"], new object[] { Domain.Cultures["en"], "Polish" });
        return language;
      }
    }

    public virtual Language Swedish
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        var language = Lookup.Language("sv");
        if(language==null)
          language = Session.CreateObject<Language>(Domain.Cultures["sv"], new object[] { Domain.Cultures["en"], "Swedish" });
        return language;
      }
    }
  }
}
