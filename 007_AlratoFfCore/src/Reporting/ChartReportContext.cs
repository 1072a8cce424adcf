/*
 * Report context that carries a company profile, header and body text and a chart image, taking
 * the session and base currency from the profile. Current returns the thread's ambient context
 * only when it is a chart context, and null otherwise. ListFunctionsEventArgs just carries a list
 * of function names.
 */
using System.Drawing;
using Alrato.Ff.Core.Entities;
using PerpetuumSoft.Reporting.DOM;
using Document = PerpetuumSoft.Reporting.DOM.Document;

namespace Alrato.Ff.Core.Reporting
{
  public class ChartReportContext : ReportContext
  {
    public CompanyProfile CompanyProfile { get; private set; }   
    public string Header { get; set; }
    public string Body { get; set; }
    public Image Chart { get; private set; }

    /// <summary>
    /// A null companyProfile fails while the base arguments are being built, before the base
    /// constructor's null checks run.
    /// </summary>
    public ChartReportContext(Document template, CompanyProfile companyProfile, string header, string body, Image chart)
      : base(companyProfile.Session, template, companyProfile.BaseCurrency)
    {
      CompanyProfile = companyProfile;
      Header = header;
      Body = body;
      Chart = chart;
    }

    public static new ChartReportContext Current
    {
      get {
        return ReportContext.Current as ChartReportContext;
      }
    }
  }

  public class ListFunctionsEventArgs : System.EventArgs
  {
    public System.Collections.Generic.List<string> FunctionNames { get; private set; }
    public ListFunctionsEventArgs(System.Collections.Generic.List<string> functionNames)
    {
      FunctionNames = functionNames;
    }
  }
}
