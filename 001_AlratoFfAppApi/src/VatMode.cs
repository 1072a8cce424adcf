/*
 * VAT handling mode of a sales document: no VAT, net or gross.
 */
namespace Alrato.Ff.App.Api
{
    public enum VatMode
    {
        NoVat       = -1,
        Net         = 0,
        Gross       = 1
    }
}
