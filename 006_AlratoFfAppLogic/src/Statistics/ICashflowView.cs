/*
 * View contract whose only member is its CashflowController.
 */
namespace Alrato.Ff.App.Logic.Statistics
{
    public interface ICashflowView : IControlView
    {
        CashflowController Controller { get; }
    }
}
