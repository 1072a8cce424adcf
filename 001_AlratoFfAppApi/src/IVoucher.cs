/*
 * Numbered voucher entity with a type, company, lock flag and name, plus an editable customer and
 * date.
 */
using System;

namespace Alrato.Ff.App.Api
{
    public interface IVoucher : IEntity
    {
        VoucherType VoucherType { get; }

        int Number { get; }

        ICompany Company { get; }

        ICustomer Customer { get; set; }

        DateTime Date { get; set; }

        bool IsLocked { get; }

        string Name { get; }
    }
}
