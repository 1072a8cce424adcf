/*
 * View contract whose only member is its ReportExceptionController.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    public interface IReportExceptionView : IControlView
    {
        ReportExceptionController Controller { get; }
    }
}
