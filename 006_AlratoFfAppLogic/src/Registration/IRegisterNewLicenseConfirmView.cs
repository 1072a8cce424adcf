/*
 * View contract with a settable Confirmed flag, a ConfirmedChanged event and a setter for a
 * decimal invoice price.
 */
using System;

namespace Alrato.Ff.App.Logic.Registration
{
    public interface IRegisterNewLicenseConfirmView : IControlView
    {
        bool Confirmed { get; set; }

        event EventHandler ConfirmedChanged;

        void SetInvoicePrice(decimal price);
    }
}
