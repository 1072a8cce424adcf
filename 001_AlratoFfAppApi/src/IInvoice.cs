/*
 * Sales document with a due date and an optional delivery date and address.
 */
using System;

namespace Alrato.Ff.App.Api
{
    public interface IInvoice : ISalesDocument
    {
        DateTime DateDue { get; }

        DateTime? DeliveryDate { get; }

        IAddress DeliveryAddress { get;  }
    }
}
