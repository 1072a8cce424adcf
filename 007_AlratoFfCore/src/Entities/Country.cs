/*
 * Models a persistent country with a unique code, its default currency, language, VAT zone and VAT
 * group, and the VAT groups, zones and codes paired back to it. Its name is translatable: it is
 * read through the translatable accessor and written for a given culture through SetName. A
 * country is created from its code, defaults and an array of culture/name pairs.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
    public abstract class Country : EntityBase
    {
        #region Properties

        /// <summary>
        /// The unique index means no two countries can share a code, and the code is at most 4
        /// characters.
        /// </summary>
        [Length(4)]
        [Indexed(Unique = true)]
        public abstract string CountryCode { get; set; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract Currency DefaultCurrency { get; set; }

        [BlockDeletion]
        [Nullable(false)]
        public abstract Language DefaultLanguage { get; set; }

        [BlockDeletion]
        [Nullable(false)]
        public abstract VatZone DefaultVatZone { get; set; }

        [BlockDeletion]
        [Nullable(false)]
        public abstract VatGroup DefaultVatGroup { get; set; }

        [ItemType(typeof(VatGroup))]
        [PairTo(typeof(VatGroup), "Country")]
        [ContainedAttribute(true)]
        public abstract DataObjectCollection<VatGroup> VatGroups { get; }

        [ItemType(typeof(VatZone))]
        [ContainedAttribute(true)]
        [PairTo(typeof(VatZone), "Country")]
        public abstract DataObjectCollection<VatZone> VatZones { get; }

        [ContainedAttribute(true)]
        [ItemType(typeof(VatCode))]
        [PairTo(typeof(VatCode), "Country")]
        public abstract DataObjectCollection<VatCode> VatCodes { get; }

        /// <summary>
        /// Translatable, nullable and limited to 30 characters. The getter reads the translatable
        /// value, while GetName reads the value for an explicit culture.
        /// </summary>
        [Indexed]
        [Length(30)]
        [Translatable]
        [Nullable]
        public virtual string Name
        {
            get
            {
                return (string)GetTranslatableProperty("Name");
            }
            set
            {
                base.SetProperty("Name", value);
            }
        }

        #endregion Properties

        #region Methods

        // Protected methods

        protected virtual void OnCreate(string countryCode, Language defaultLanguage, Currency defaultCurrency,
            object[] names)
        {
            CountryCode = countryCode;
            DefaultLanguage = defaultLanguage;
            DefaultCurrency = defaultCurrency;

            // names alternates Culture and string values. The loop stops when no partner element
            // is left, so with 5 entries pairs (0,1) and (2,3) are applied and entry 4 is ignored.
            // An entry of the wrong type throws an InvalidCastException.
            for (int i = 0; i + 1 < names.Length; i += 2)
            {
                SetName((Culture)names[i], (string)names[i + 1]);
            }
        }

        // Public methods

        public virtual string GetName(Culture culture)
        {
            return (string)GetProperty("Name", culture);
        }

        /// <summary>
        /// Writes the name for one culture through SetProtectedProperty rather than through the
        /// Name setter.
        /// </summary>
        public virtual void SetName(Culture culture, string name)
        {
            SetProtectedProperty("Name", culture, name);
        }

        #endregion Methods
    }
}
