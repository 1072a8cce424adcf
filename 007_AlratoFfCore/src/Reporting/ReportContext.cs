/*
 * Ambient per-thread context for rendering PerpetuumSoft reports. The constructor checks its
 * arguments, creates a ReportManager, builds a currency text format and registers itself as the
 * thread's current context. Subreport requests raised by the manager go to GetReportTemplate,
 * which reads from ReportingService.TemplateSource. Dispose ends the registration and disposes the
 * manager, so a context is meant to live inside a using block.
 */
using System;
using DataObjects.NET;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Properties;
using Alrato.Ff.Core.Services;
using Alrato.Common;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using Document = PerpetuumSoft.Reporting.DOM.Document;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Rendering;
using PerpetuumSoft.Reporting.Rendering.Text;
using PerpetuumSoft.Framework.Text;

namespace Alrato.Ff.Core.Reporting
{
  public class ReportContext : IDisposable
  {
    private readonly Session _session;
    /// <summary>
    /// One slot per thread, so contexts on different threads do not see each other.
    /// </summary>
    private static readonly ThreadVariable<ReportContext> current = new ThreadVariable<ReportContext>();
    private readonly IDisposable useThis;
    private readonly ReportRenderSite renderSite;

    public static ReportContext Current {
      get { return current.CurrentOrDefault; }
    }

    public Document Template { get; private set;}

    public TextFormat CurrencyFormat { get; set;}

    protected ReportContext(Session session, Document template, Currency currency)
    {
      if (session == null) {
        throw new ArgumentNullException("session");
      }
      if (template == null) {
        throw new ArgumentNullException("template");
      }
      if (currency == null) {
        throw new ArgumentNullException("currency");
      }
      ReportManager = new ReportManager();
      Template = template;
      CurrencyFormat = new TextFormat() {FormatStyle = TextFormatStyle.Currency, FormatMask = currency.FormatString,};
      // Keeps the handle returned by Use. Disposing it in Dispose ends this context's turn as
      // Current.
      useThis = current.Use(this);
      renderSite = new ReportRenderSite(session);
      _session = session;
      // The manager raises this event when a report names a subreport, and the handler fills in
      // its template.
      ReportManager.ResolveSubReport += OnResolveSubReport;
    }

    public ReportManager ReportManager { get; private set; }

    public Session Session
    {
      get { return _session; }
    }


    /// <summary>
    /// Neither this nor PageNumber is set here. Both are plain settable values.
    /// </summary>
    public int PageCount { get; set;}

    public int PageNumber { get; set;}

    public void Dispose()
    {
      useThis.Dispose();
      ReportManager.Dispose();
    }

    public virtual Document RenderDocument()
    {
      return ReportingUtils.GetReportSlot(Template, ReportManager).RenderDocument(renderSite);
    }

    protected virtual void OnResolveSubReport(object sender, ResolveSubReportEventArgs args)
    {
      args.Template = GetReportTemplate(args.TemplateName);
    }

    /// <summary>
    /// Each call wraps the template in a new inline slot and adds it to the manager's reports, so
    /// repeated calls add more slots. It renders with the shared render site.
    /// </summary>
    public Document RenderSubTemplate(Document subTemplate)
    {
      var slot = new InlineReportSlot();
      slot.SaveReport(subTemplate);
      ReportManager.Reports.Add(slot);
      return slot.RenderDocument(renderSite);
    }

    public Document RenderSubTemplate(string templateName)
    {
      return RenderSubTemplate(GetReportTemplate(templateName));
    }

    /// <summary>
    /// Virtual so subclasses can change where templates come from. The base version passes null as
    /// the first argument.
    /// </summary>
    public virtual Document GetReportTemplate(string templateName)
    {
      return ReportingService.TemplateSource.GetReportTemplate(null, templateName);
    }
  }
}
