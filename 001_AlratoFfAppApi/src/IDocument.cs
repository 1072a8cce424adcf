/*
 * Adds free-text messages, a customer reference, an address and a read-only status to a voucher;
 * the status values are Cancelled -1, Draft 0 and Finished 1.
 */
namespace Alrato.Ff.App.Api
{
    public enum DocumentStatus
    {
        Cancelled = -1,
        Draft = 0,
        Finished = 1
    }

    public interface IDocument : IVoucher
    {
        string Message1 { get; set; }

        string Message2 { get; set; }

        string CustomerReference { get; set; }

        IAddress Address { get; }

        DocumentStatus Status { get; }
    }
}
