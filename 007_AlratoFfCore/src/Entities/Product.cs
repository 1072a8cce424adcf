/*
 * Abstract product owned by a company profile, with a code, description, VAT group, unit, stock,
 * cost and contained prices. It must be created with a profile, which also supplies the default
 * sales VAT group. A non-empty Code must be unique within the profile, which OnSetProperty checks.
 * VatGroupId and UnitCode offer ID and code views of the two references.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Integrity;
using Alrato.Common.Exceptions;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Properties;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
  public abstract class Product : EntityBase, ITypeBasedSecurity
  {
    public abstract CompanyProfile CompanyProfile { get; }
    [Length(50), Indexed]
    public abstract string Code { get; set; }
    [Length(2048)]
    public abstract string Description { get; set; }
    [BlockDeletion]
    public abstract VatGroup VatGroup { get; set; }
    [Nullable, BlockDeletion]
    public abstract Unit Unit { get; set; }
    public abstract Decimal? InStock { get; set; }
    public abstract bool UnitCostIsGross { get; set; }
    public abstract Decimal? UnitCost { get; set; }
    [Contained, PairTo(typeof(ProductPrice), "Product")]
    public abstract DataObjectCollection<ProductPrice> Prices { get; }
    [NotPersistent]
    public virtual long VatGroupId {
      // Returns 0 when no VAT group is set. The setter looks the ID up in the session and assigns
      // null if that object is not a VatGroup.
      get { VatGroup vg = VatGroup; return vg == null ? 0 : vg.ID; }
      set { VatGroup = Session[value] as VatGroup; }
    }
    [NotPersistent]
    public virtual string UnitCode {
      get { Unit unit = Unit; return unit != null ? unit.Code : null; }
      // The unit code is resolved within this product's own company profile.
      set { Unit = Lookup.Unit(CompanyProfile, value); }
    }

    protected override void OnCreate()
    {
      throw new UseOfInvalidConstructorException(this.Type.SourceType);
    }

    protected virtual void OnCreate(CompanyProfile companyProfile)
    {
      // Defaults to an empty code. Empty codes skip the uniqueness check, so several products may
      // share one.
      OnCreate(companyProfile, string.Empty);
    }

    protected virtual void OnCreate(CompanyProfile companyProfile, object productCode)
    {
      if (companyProfile == null) {
        throw new ArgumentNullException("companyProfile");
      }
      if (productCode == null) {
        throw new ArgumentNullException("productCode");
      }
      // CompanyProfile has no public setter. It is set before Code because the Code check reads
      // CompanyProfile.ID.
      SetProtectedProperty("CompanyProfile", (DataObject) companyProfile);
      VatGroup = companyProfile.SalesDocumentOptions.VatGroup;
      Code = productCode.ToString();
    }

    protected override void OnSetProperty(string name, Culture culture, object value)
    {
      if (name == "Code" && !string.IsNullOrEmpty((string)value)) {
        // The code is quoted with the session's QuoteString before it is placed in the query.
        if (Session.CreateQuery("Select " + Type.Name + " Where {CompanyProfile} = " + CompanyProfile.ID + " and {Code} = " + Session.Utils.QuoteString((string)value)).ExecuteCount() > 0) {
          throw new NumberAlreadyInUseException(value);
        }
      }
      base.OnSetProperty(name, culture, value);
    }

    /// <summary>
    /// Shows the code, or the localized product text when the code is empty.
    /// </summary>
    public override string ToString()
    {
      string code = Code;
      if (!string.IsNullOrEmpty(code)) {
        return code;
      }
      return Resources.Product;
    }    
  }
}
