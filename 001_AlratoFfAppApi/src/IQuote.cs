/*
 * Sales document with an optional delivery date and a delivery address.
 */
using System;

namespace Alrato.Ff.App.Api
{
    public interface IQuote : ISalesDocument
    {
        DateTime? DeliveryDate { get; }

        IAddress DeliveryAddress { get; }
    }
}
