/*
 * Adapts core entities to the plugin API interfaces. Each wrapper keeps the source entity and an
 * EntityWrapperContext, hides Source with a typed cast, and reads and writes straight through to
 * the entity. Related entities are returned through Context.Get, and incoming API objects go back
 * to entities through Context.Resolve. DocumentRepository creates vouchers for the shell's active
 * company profile and looks them up by criteria, returning wrapped results. Item wrappers build
 * their item lists lazily through overridable hooks, so subclasses can keep extra typed lists in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataObjects.NET;
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic;
using DocumentStatus = Alrato.Ff.App.Api.DocumentStatus;
using VatMode = Alrato.Ff.App.Api.VatMode;
using VoucherType = Alrato.Ff.App.Api.VoucherType;

namespace Alrato.Ff.App.Logic.PluginModel
{
  public class EntityWrapper
  {
    internal EntityWrapperContext Context { get; private set; }
    internal EntityBase Source { get; private set; }

    public EntityWrapper(EntityWrapperContext context, EntityBase source)
    {
      Context = context;
      Source = source;
    }
  }

  public class AddressWrapper : EntityWrapper, IAddress
  {
    public AddressWrapper(EntityWrapperContext context, EntityBase source)
      : base(context, source)
    {
    }

    /// <summary>
    /// The typed Source cast throws InvalidCastException on first access if the wrapper was built
    /// over a different entity type.
    /// </summary>
    protected Address Source { get { return (Address)base.Source; } }

    public string Address1 { get { return Source.Address1; } }
    public string Address2 { get { return Source.Address2; } }
    public string Address3 { get { return Source.Address3; } }
    public string City { get { return Source.City; } }
    public string PostalCode { get { return Source.PostalCode; } }
    public string Country { get { return Source.Country; } }
    public IVatZone VatZone { get { return Context.Get<VatZoneWrapper>(Source.VatZone); } }
  }

  public class CompanyWrapper : EntityWrapper, ICompany
  {
    public CompanyWrapper(EntityWrapperContext context, EntityBase source)
      : base(context, source)
    {
    }

    protected CompanyProfile Source { get { return (CompanyProfile)base.Source; } }

    public string Name { get { return Source.Name; } }
    public IAddress Address { get { return Context.Get<AddressWrapper>(Source.Address); } }
  }

  public class DocumentRepository<TVoucher, TSource> : IVoucherRepository<TVoucher>
    where TVoucher : class, IVoucher
    where TSource : Voucher
  {
    PluginBridge bridge;

    public DocumentRepository(PluginBridge bridge)
    {
      this.bridge = bridge;
    }

    public TVoucher Create()
    {
      // New vouchers always belong to the company profile that is active in the shell at call
      // time.
      var e = DataContext.Session.CreateObject<TSource>(bridge.BootStrapper.Shell.Controller.Context.CompanyProfile);
      return Wrap(e);
    }

    public TVoucher this[int number]
    {
      get
      {
        // Setting minimum and maximum to the same number asks for an exact match; the first result
        // is returned, or null when nothing matches.
        var criterias = new VoucherLookupCriterias();
        criterias.MinimumNumber = number;
        criterias.MaximumNumber = number;
        foreach (var result in Lookup(criterias))
          return result;
        return default(TVoucher);
      }
    }

    static TVoucher Wrap(TSource entity)
    {
      // Each call uses a fresh EntityWrapperContext, so a wrapper returned by Create does not
      // share a context with other wrappers.
      return new EntityWrapperContext().Get<TVoucher>(entity);
    }

    public IEnumerable<TVoucher> Lookup(VoucherLookupCriterias criterias)
    {
      var cp = bridge.BootStrapper.Shell.Controller.Context.CompanyProfile;
      // The database name of TSource restricts the lookup to that voucher type.
      var entityName = cp.Domain.Types[typeof(TSource)].DbName; 
      foreach (var entity in DocumentRepository.Lookup(cp, criterias, entityName))
        yield return (TVoucher)entity;
    }

    public IEnumerator<TVoucher> GetEnumerator()
    {
      // Empty criteria enumerate every voucher of this type for the active company.
      return Lookup(new VoucherLookupCriterias()).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  public class CreditNoteRepository : DocumentRepository<ICreditNote, CreditNote>, ICreditNoteRepository
  {
    public CreditNoteRepository(PluginBridge bridge)
      : base(bridge)
    {
    }
  }

  public class VoucherWrapper : EntityWrapper, IVoucher
  {
    public VoucherWrapper(EntityWrapperContext context, EntityBase source)
      : base(context, source)
    {
    }

    protected Voucher Source { get { return (Voucher)base.Source; } }

    public VoucherType VoucherType
    {
      get
      {
        // Checks run in the order shown and the first match wins; any other voucher type throws
        // NotImplementedException.
        if (Source is CashDiscount) return VoucherType.CashDiscount;
        if (Source is Correction) return VoucherType.Correction;
        if (Source is CreditNote) return VoucherType.CreditNote;
        if (Source is DeliveryNote) return VoucherType.DeliveryNote;
        if (Source is Invoice) return VoucherType.Invoice;
        if (Source is Payment) return VoucherType.Payment;
        if (Source is Quote) return VoucherType.Quote;
        if (Source is Reminder) return VoucherType.Reminder;
        if (Source is SalesOrder) return VoucherType.SalesOrder;
        throw new NotImplementedException("Type " + Source.GetType().FullName + " is not implemented for API.");
      }
    }

    public int Number { get { return Source.Number; } }

    public ICompany Company { get { return Context.Get<CompanyWrapper>(Source.CompanyProfile); } }
    public ICustomer Customer
    {
      get { return Context.Get<CustomerWrapper>(Source.Customer); }
      // The API customer is mapped back to the core Customer entity through the context before it
      // is assigned.
      set { Source.Customer = Context.Resolve<Core.Entities.Customer>(value); }
    }
    public DateTime Date
    {
      get { return Source.Date; }
      set { Source.Date = value; }
    }
    public bool IsLocked { get { return Source.IsLocked; } }
    public string Name { get { return Source.Name; } }
  }

  public class DocumentWrapper : VoucherWrapper, IDocument
  {
    public DocumentWrapper(EntityWrapperContext context, EntityBase source)
      : base(context, source)
    {
    }
    protected Document Source { get { return (Document)base.Source; } }

    public string Message1
    {
      get { return Source.Message1; }
      set { Source.Message1 = value; }
    }
    public string Message2
    {
      get { return Source.Message2; }
      set { Source.Message2 = value; }
    }
    public string CustomerReference
    {
      get { return Source.CustomerReference; }
      set { Source.CustomerReference = value; }
    }
    public IAddress Address { get { return Context.Get<AddressWrapper>(Source.Address); } }
    /// <summary>
    /// The cast relies on the core and API status enums sharing numeric values.
    /// </summary>
    public DocumentStatus Status { get { return (DocumentStatus)Source.Status; } }
  }

  public class ItemsDocumentWrapper : DocumentWrapper, IItemsDocument
  {
    public ItemsDocumentWrapper(EntityWrapperContext context, EntityBase source)
      : base(context, source)
    {
    }

    protected ItemsDocument Source { get { return (ItemsDocument)base.Source; } }

    public void ClearItems()
    {
      // Removing index 0 until the count is zero relies on each Remove taking the item out of
      // Source.Items.
      while (Source.Items.Count > 0)
        Source.Items[0].Remove();
    }
    public IItem AppendItem()
    {
      return Context.Get<IItem>(Source.AppendNewItem());
    }

    /// <summary>
    /// Built on first access and kept after that; calling PopulateItems again replaces it with a
    /// fresh list.
    /// </summary>
    ICollection<IItem> items;
    public ICollection<IItem> Items
    {
      get
      {
        if (items == null)
          PopulateItems();
        return items;
      }
    }

    public void PopulateItems()
    {
      // Start hook first, so every collection is reset before the per-item hook adds to it.
      OnPopulateItemsStart();
      foreach (var item in Source.Items)
        OnPopulateItem(Context.Get<ItemWrapper>(item));
    }
    protected virtual void OnPopulateItem(ItemWrapper item)
    {
      items.Add(item);
    }
    protected virtual void OnPopulateItemsStart()
    {
      items = new List<IItem>();
    }
  }

  public class SalesDocumentWrapper : ItemsDocumentWrapper, ISalesDocument
  {
    public SalesDocumentWrapper(EntityWrapperContext context, EntityBase source)
      : base(context, source)
    {
    }

    protected SalesDocument Source { get { return (SalesDocument)base.Source; } }

    public new ISalesItem AppendItem()
    {
      return (ISalesItem)base.AppendItem();
    }
    ICollection<ISalesItem> salesItems;
    /// <summary>
    /// Explicit interface member: reading this or Items runs the same PopulateItems, which fills
    /// both lists through the overridden hooks.
    /// </summary>
    ICollection<ISalesItem> ISalesDocument.Items
    {
      get
      {
        if (salesItems == null)
          PopulateItems();
        return salesItems;
      }
    }

    public decimal NetTotalBeforeDiscount { get { return Source.NetTotalBeforeDiscount; } }

    protected override void OnPopulateItem(ItemWrapper item)
    {
      base.OnPopulateItem(item);
      // The cast requires every item wrapper of a sales document to implement ISalesItem.
      salesItems.Add((ISalesItem)item);
    }
    protected override void OnPopulateItemsStart()
    {
      base.OnPopulateItemsStart();
      salesItems = new List<ISalesItem>();
    }

    public decimal NetTotal { get { return Source.NetTotal; } }
    public decimal GrossTotalBeforeDiscount { get { return Source.GrossTotalBeforeDiscount; } }
    public decimal GrossTotal { get { return Source.GrossTotal; } }
    public decimal VatTotal { get { return Source.VatTotal; } }
    public decimal Discount
    {
      get { return Source.Discount; }
      set { Source.Discount = value; }
    }
    public IVatZone VatZone { get { return Context.Get<VatZoneWrapper>(Source.VatZone); } }
    /// <summary>
    /// Like Status, this cast relies on the core and API VatMode enums sharing numeric values.
    /// </summary>
    public VatMode VatMode { get { return (VatMode)Source.VatMode; } }
  }
}
