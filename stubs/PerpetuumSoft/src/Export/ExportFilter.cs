// Stands for the export filter base of PerpetuumSoft.Reporting.Export: writes a rendered document
// to a stream in some file format.
using System.IO;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Export
{
	public abstract class ExportFilter
	{
		public abstract void Export(Document document, Stream stream);
	}
}
