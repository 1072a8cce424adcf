/*
 * View contract whose only member is its StatisticsController.
 */
namespace Alrato.Ff.App.Logic.Statistics
{
    public interface IStatisticsView : IControlView
    {
        StatisticsController Controller { get; }
    }
}
