/*
 * Print preview contract that shows a PerpetuumSoft report Document.
 */
using System.Drawing.Printing;
using PerpetuumSoft.Reporting.DOM;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IPrintPreviewView : IControlView
    {
        PrintPreviewController Controller { get; }

        void ShowDocument(Document document);
        /// <summary>
        /// Print and both Export overloads return a bool and hand back PrinterSettings or a file
        /// name through out parameters. The second Export overload also takes a suggested file
        /// name.
        /// </summary>
        bool Print(out PrinterSettings settings);
        bool Export(out string fileName);
        bool Export(string suggestedFileName, out string fileName);
    }
}
