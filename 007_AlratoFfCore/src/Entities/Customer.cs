/*
 * Defines an abstract stored customer that belongs to a company profile and carries a number,
 * name, addresses, contact lists, an account journal, vouchers and its own set of document option
 * objects. A customer must be created through one of the OnCreate overloads that take a company
 * profile. The two-argument overload takes the next number from the profile's customer number
 * series and passes it to the three-argument overload. That overload stores the profile, fills in
 * a default name, sets the number and builds each option object from the matching profile
 * defaults. Any change to Number goes through OnSetProperty, which queries for a customer with the
 * same profile and number and throws if one exists.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Common.Exceptions;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Properties;

namespace Alrato.Ff.Core.Entities
{
  public abstract class Customer : EntityBase, ITypeBasedSecurity
  {
    public abstract CompanyProfile CompanyProfile {
      get;
      set;
    }
    [Indexed]
    public abstract int Number {
      get;
      set;
    }
    [Length(60)]
    public abstract string Salutation { get; set; }
    [Length(128), Indexed]
    public abstract string Name {
      get; set;
    }
    [BlockDeletion]
    public abstract Address BillingAddress { get; set; }
    [BlockDeletion]
    public abstract Address DeliveryAddress { get; set; }
    [ItemType(typeof(Address))]
    public abstract DataObjectCollection<Address> Addresses { get; }
    [ItemType(typeof(PhoneNumber))]
    public abstract DataObjectCollection<PhoneNumber> PhoneNumbers { get; }
    [ItemType(typeof(EmailAddress))]
    public abstract DataObjectCollection<EmailAddress> EmailAddresses {
      get;
    }
    #region Account management
    [PairTo(typeof(IAccountEntry), "Customer")]
    public abstract DataObjectCollection<IAccountEntry> Journal { get; }
    #endregion

    #region Document management
    /// <summary>
    /// Text view of Number that is not stored. The setter ignores text that does not parse as an
    /// Int32: "42" sets Number to 42 and goes through the duplicate check, while "12a" leaves
    /// Number unchanged.
    /// </summary>
    [NotPersistent]
    public virtual string NumberFormatted {
      get { return Number.ToString(); }
      set {
        int number;
        if (Int32.TryParse(value, out number)) {
          Number = number;
        }
      }
    }
    /// <summary>
    /// Puts the salutation on its own line above the name. For example, Salutation "Mr." and Name
    /// "Smith" give "Mr.\nSmith", and a null or empty salutation gives the name alone.
    /// </summary>
    [NotPersistent]
    public virtual string NameWithSalutation
    {
      get {
        return (string.IsNullOrEmpty(Salutation) ? string.Empty : Salutation + "\n") + Name;
      }
    }
    #endregion

    #region Vat
    [Length(60), Indexed]
    public abstract string VatNumber { get; set; }
    [Length(50)]
    public abstract string ContactPerson { get; set; }
    [ItemType(typeof(Voucher))]
    [PairTo(typeof(Voucher), "Customer")]
    public abstract DataObjectCollection<Voucher> Vouchers { get; }
    #endregion

    #region Options
    [BlockDeletion]
    [Nullable(false)]
    public abstract DocumentOptions DocumentOptions { get; set; }
    [BlockDeletion]
    [Nullable(false)]
    public abstract SalesDocumentOptions SalesDocumentOptions { get; set; }
    [BlockDeletion]
    [Nullable(false)]
    public abstract InvoiceOptions InvoiceOptions { get; set; }
    [Nullable(false)]
    [BlockDeletion]
    public abstract QuoteOptions QuoteOptions { get; set; }
    [Nullable(false)]
    [BlockDeletion]
    public abstract SalesOrderOptions SalesOrderOptions { get; set; }
    [BlockDeletion]
    [Nullable(false)]
    public abstract DeliveryNoteOptions DeliveryNoteOptions { get; set; }
    [Nullable(false)]
    [BlockDeletion]
    public abstract CreditNoteOptions CreditNoteOptions { get; set; }
    #endregion

    /// <summary>
    /// The parameterless creation path always throws, so every customer has to be created with a
    /// company profile.
    /// </summary>
    protected override void OnCreate()
    {
      throw new UseOfInvalidConstructorException(this.Type.SourceType);
    }

    protected virtual void OnCreate(CompanyProfile companyProfile, string name)
    {
      if (companyProfile == null)
        throw new ArgumentNullException("companyProfile");

      OnCreate(companyProfile, name, companyProfile.CustomerNumberSeries.GetNextCustomerNumber());
    }

    protected virtual void OnCreate(CompanyProfile companyProfile, string name, int customerNumber)
    {
      if (companyProfile == null)
        throw new ArgumentNullException("companyProfile");

      // The profile is assigned before the number because the Number check in OnSetProperty builds
      // its query from CompanyProfile.ID.
      CompanyProfile = companyProfile;
      // A null or empty name becomes the localized new-customer text in parentheses.
      Name = string.IsNullOrEmpty(name) ? String.Format("({0})", Resources.NewCustomer) : name;
      SetProtectedProperty("Number", customerNumber);
      DocumentOptions = Create.DocumentOptions(this, companyProfile.DocumentOptions);
      SalesDocumentOptions = Create.SalesDocumentOptions(this, companyProfile.SalesDocumentOptions);
      InvoiceOptions = Create.InvoiceOptions(this, companyProfile.InvoiceOptions);
      CreditNoteOptions = Create.CreditNoteOptions(this, companyProfile.CreditNoteOptions);
      SalesOrderOptions = Create.SalesOrderOptions(this, companyProfile.SalesOrderOptions);
      QuoteOptions = Create.QuoteOptions(this, companyProfile.QuoteOptions);
      DeliveryNoteOptions = Create.DeliveryNoteOptions(this, companyProfile.DeliveryNoteOptions);
    }

    /// <summary>
    /// Reads CompanyProfile while security is disabled, so this lookup is not itself blocked by
    /// permission checks. Falls back to the base parent when no profile is set.
    /// </summary>
    public override DataObjects.NET.DataObject SecurityParent
    {
      get {
        DataObject securityParent;
        using (CreateSecurityDisabler()) {
          securityParent = CompanyProfile ?? base.SecurityParent;
        }
        return securityParent;
      }
    }

    protected override void OnSetProperty(string name, Culture culture, object value)
    {
      if (name == "Number") {
        // The number is concatenated into the query, and any match of this object's type within
        // the same profile counts as a clash.
        if (Session.CreateQuery("Select " + Type.Name + " Where {CompanyProfile} = " + CompanyProfile.ID + " and {Number} = " + value).ExecuteCount() > 0) {
          throw new Exceptions.NumberAlreadyInUseException((int) value);
        }
      }
      base.OnSetProperty(name, culture, value);
    }

    /// <summary>
    /// Returns Name, so a customer displays as its bare name.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
  }
}
