/*
 * Connects the reports module to the core services by setting the template source and attaching
 * the report-function and company-profile handlers. Each call adds the handlers again, so calling
 * Run twice makes each one fire twice.
 */
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Reports {

    public static class Initializer {

        public static void Run() {
            ReportingService.TemplateSource = ReportTemplateSource.Instance;
            DocumentReportContext.ResolveDocumentFunction += DocumentReportFunctions.DocumentReportContext_OnResolveFunction;
            DocumentReportContext.ListDocumentFunctions += DocumentReportFunctions.DocumentReportContext_OnListFunctions;
            CompanyProfile.Created += DocumentReportFunctions.CompanyProfile_OnCreated;
        }
    }
}
