/*
 * Number series view contract for one entity: load series from a DataObjects.NET QueryResult, set
 * usage from a company profile and a NumberSeriesType, and set the default NumberSeries.
 */
using Alrato.Ff.Core.Entities;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Settings
{
	public interface IEntityNumberSeriesView : IControlView
	{
		void LoadNumberSeries(QueryResult numberSeries);
		void SetNumberSeriesUsage(CompanyProfile companyProfile, NumberSeriesType numberSeriesType);
		void SetDefaultNumberSeries(NumberSeries numberSeries);
	}
}
