/*
 * Abstract sales document that also serves as a turnover document and an account entry. It adds
 * payment terms, a delivery address and date, closing entry links and reminders. Its turnover
 * figures mirror the net, VAT and gross totals, and OnPropertyChanged keeps AccountAmount equal to
 * GrossTotal. Default messages, layout and email template are chosen per customer through
 * ResolveInvoiceSetting. The copy methods create delivery notes, credit notes and continuing
 * invoices by calling CreateEmptyCopy and then CopyContent.
 */
using System;
using System.ComponentModel;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Common;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Properties;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
  public abstract class Invoice : SalesDocument, ITurnoverDocument
  {
    [BlockDeletion, Nullable(false)]
    public abstract PaymentTerms PaymentTerms { get; set; }
    [BlockDeletion]
    public abstract Address DeliveryAddress { get; set; }
    public abstract DateTime? DeliveryDate { get; set; }

    #region Account management
    [SelfReferenceAllowed]
    public abstract IAccountEntry ClosingEntry { get; }
    [PairTo(typeof(IAccountEntry), "ClosingEntry")]
    public abstract DataObjectCollection<IAccountEntry> ClosedEntries { get; }

    public abstract AccountEntryStatus AccountStatus { get; }
    /// <summary>
    /// Computed from the invoice date plus the payment terms' days of credit and not stored. For
    /// example, a date of 1 March with 30 days gives 31 March.
    /// </summary>
    [NotPersistent]
    public virtual DateTime DateDue {
      get {
        return Date.AddDays(PaymentTerms.DaysCredit);
      }
    }

    public abstract decimal AccountAmount { get; }

    [NotPersistent]
    public virtual string ClosingEntriesNames {
      get {
        return Session.GetService<AccountService>().GetClosingEntriesNames(this);
      }
    }
    #endregion

    /// <summary>
    /// ClosingEntry has only a getter, so this is the way to write it, through the
    /// protected-property setter.
    /// </summary>
    public virtual void SetClosingItem(IAccountEntry closingEntry)
    {
      SetProtectedProperty("ClosingEntry", closingEntry);
    }

    /// <summary>
    /// New invoices take their number series from the profile's invoice options.
    /// </summary>
    protected virtual void OnCreate(CompanyProfile companyProfile)
    {
      OnCreate(companyProfile, companyProfile.InvoiceOptions.NumberSeries);
    }

    #region Customization

    [PairTo(typeof(Reminder), "AccountEntries")]
    public abstract DataObjectCollection<Reminder> Reminders { get; }

    [NotPersistent]
    public virtual decimal TurnoverNet {
      get {
        return NetTotal;
      }
    }

    [NotPersistent]
    public virtual decimal TurnoverVat {
      get {
        return VatTotal;
      }
    }

    [NotPersistent]
    public virtual decimal TurnoverGross {
      get {
        return GrossTotal;
      }
    }

    [NotPersistent]
    public virtual Reminder LastReminder {
      get { return Session.GetService<AccountService>().GetLastReminder(this); }
    }

    protected override string GetDefaultMessage1(Customer customer)
    {
      // Resolves from the customer argument passed in.
      return ResolveInvoiceSetting(customer, o => o.Message1);
    }

    protected override string GetDefaultMessage2(Customer customer)
    {
      return ResolveInvoiceSetting(customer, o => o.Message2);
    }

    /// <summary>
    /// Items added to an invoice are InvoiceItem objects created in the session with this invoice
    /// as the creation argument.
    /// </summary>
    protected override Item CreateItem()
    {
      return Session.CreateObject<InvoiceItem>(this);
    }

    public override DocumentLayout GetDefaultDocumentLayout(Customer customer)
    {
      return ResolveInvoiceSetting(customer, o => o.Layout);
    }

    public override EmailTemplate GetDefaultEmailTemplate(Customer customer)
    {
      return ResolveInvoiceSetting(customer, o => o.EmailTemplate);
    }
    #endregion
    #region Copy support
    /// <summary>
    /// When the invoice has a delivery address that differs from its main address, the note is
    /// addressed to the delivery address and keeps the invoice address as its billing address.
    /// Otherwise the copied addresses stay as they are.
    /// </summary>
    public virtual DeliveryNote CreateDeliveryNote(NumberSeries numberSeries)
    {
      var deliveryNote = (DeliveryNote)CreateEmptyCopy(numberSeries, typeof(DeliveryNote));
      CopyContent(deliveryNote);
      if ((Address != DeliveryAddress) && (DeliveryAddress != null)) {
        deliveryNote.BillingAddress = Address;
        deliveryNote.Address = DeliveryAddress;
      }
      return deliveryNote;
    }

    public virtual CreditNote CreateCreditNote(NumberSeries numberSeries)
    {
      var creditNote = (CreditNote) CreateEmptyCopy(numberSeries, typeof(CreditNote));
      CopyContent(creditNote);
      return creditNote;
    }

    /// <summary>
    /// Uses the same number series as this invoice. For each line of the VAT specification it
    /// appends an item that reverses that net amount, referring to this invoice's number and date.
    /// </summary>
    public virtual Invoice CreateContinuingInvoice()
    {
      var invoice = (Invoice)CreateEmptyCopy(NumberSeries, typeof(Invoice));
      CopyContent(invoice);
      foreach (VatSpecifiedAmount vsa in VatSpecification) {
        SalesItem item = invoice.AppendNewItem();
        item.Description = string.Format(Resources.ContinuingInvoiceItemText, Number, Date);
        // Divides by (1 - Discount) so that the reversal still comes out right once the discount
        // is applied. For example, Net 90 with Discount 0.1 gives a unit price of -100. A Discount
        // of exactly 1 makes the decimal division throw.
        item.UnitPriceNet = Calc.RoundMoney(-vsa.Net / (1 - Discount));
        // The VAT group is looked up for the new invoice's VAT zone and date, together with the
        // line's VAT code.
        item.VatGroup = VatService.FindVatGroup(invoice.VatZone, vsa.VatCode, invoice.Date);
      }
      return invoice;
    }
    #endregion

    /// <summary>
    /// Each change to GrossTotal copies the new total into AccountAmount before the base handling
    /// runs.
    /// </summary>
    protected override void OnPropertyChanged(string name, Culture culture, object value)
    {
      if (name == "GrossTotal") {
        SetProtectedProperty("AccountAmount", GrossTotal);
      }
      base.OnPropertyChanged(name, culture, value);
    }
  }
}
