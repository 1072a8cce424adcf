/*
 * Turnover chart contract: the view supplies the year range, draft inclusion and chart type as
 * get-only inputs. From lists of ITurnoverEntry it draws either a comparison across years, gross
 * or not, or the detail for one year.
 */
using System.Collections.Generic;
using Alrato.Ff.Core.Entities;
using System.Drawing.Imaging;

namespace Alrato.Ff.App.Logic.Statistics
{
    public interface ITurnoverView : IControlView
    {
        TurnoverController Controller { get; }
        int FromYear { get; }
        int ToYear { get; }
        bool IncludeDrafts { get; }
        string ChartType { get; }
        void DrawCompareYearsChart(IList<ITurnoverEntry> entries, bool gross, int fromYear, int toYear);
        void DrawDetailedTurnoverChart(IList<ITurnoverEntry> entries, int year);
        void SetToYearVisible(bool visible);
        /// <summary>
        /// Returns the chart as a System.Drawing.Imaging Metafile of the requested width and
        /// height.
        /// </summary>
        Metafile GetChartAsMetafile(int width, int height);
		void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed);
    }
}
