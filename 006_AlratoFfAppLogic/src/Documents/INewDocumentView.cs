/*
 * Contract for the new-document view, which shows a caption, loads number series for a given usage
 * and preselects one.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Data.Entities;
	using Alrato.Ff.Core.Entities;

	public interface INewDocumentView : IControlView
	{
		NewDocumentController Controller { get; }
		void LoadNumberSeries(DataObjectCollection<NumberSeries> collection, NumberSeriesType usage);
		void SetCaption(string caption);
		void SetNumberSeries(NumberSeries numberSeries);
	}
}
