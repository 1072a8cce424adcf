/*
 * Generic voucher repository that enumerates, creates, fetches by number and filters by criteria;
 * the empty interfaces bind it to each document type that IApplication exposes as its own
 * repository.
 */
using System.Collections.Generic;

namespace Alrato.Ff.App.Api
{
    public interface ISalesOrderRepository :
        IVoucherRepository<ISalesOrder>
    {
    }

    public interface IInvoiceRepository :
        IVoucherRepository<IInvoice>
    {
    }

    public interface ICreditNoteRepository :
        IVoucherRepository<ICreditNote>
    {
    }

    public interface IQuoteRepository :
        IVoucherRepository<IQuote>
    {
    }

    public interface IDeliveryNoteRepository :
        IVoucherRepository<IDeliveryNote>
    {
    }

    public interface IReminderRepository :
        IVoucherRepository<IReminder>
    {
    }

    public interface IVoucherRepository<TEntity> : IEnumerable<TEntity>
        where TEntity : IVoucher
    {
        TEntity Create();

        TEntity this[int number] { get; }

        IEnumerable<TEntity> Lookup(VoucherLookupCriterias criterias);
    }
}
