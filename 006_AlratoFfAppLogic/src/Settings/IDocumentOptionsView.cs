/*
 * View contract with one parameterless command, ActivatePaymentTerms, that returns nothing.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    public interface IDocumentOptionsView : IControlView
    {
        void ActivatePaymentTerms();
    }
}
