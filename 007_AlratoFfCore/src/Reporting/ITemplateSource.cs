using PerpetuumSoft.Reporting.DOM;

namespace Alrato.Ff.Core.Reporting
{
    /// <summary>
    /// Interface for template sources.
    /// </summary>
    public interface ITemplateSource
    {
        /// <summary>
        /// Returns a list of available styles.
        /// </summary>
        string[] GetStyles();

        /// <summary>
        /// Returns a list of available templates.
        /// </summary>
        string[] GetTemplates();

        /// <summary>
        /// Returns a list of available page header templates.
        /// </summary>
        string[] GetHeaderTemplates();

        /// <summary>
        /// Returns a style object.
        /// </summary>
        /// <param name="name">Style name.</param>
        Document GetStyleDocument(string name);

        /// <summary>
        /// Returns template by its name.
        /// </summary>
        /// <param name="templateName">The name of the template to return.</param>
        Document GetReportTemplate(string themeName, string templateName);

        /// <summary>
        /// Returns the default template.
        /// </summary>
        /// <param name="document">Document for which to return default template.</param>
        Document GetDefaultTemplate(Alrato.Ff.Core.Entities.Document document);

        /// <summary>
        /// Returns a default page header template for the specified document.
        /// </summary>
        /// <param name="document">Document.</param>
        Document GetDefaultPageHeader(Alrato.Ff.Core.Entities.Document document);

        /// <summary>
        /// Returns turnover report template.
        /// </summary>
        Document GetDefaultTurnoverTemplate();

        /// <summary>
        /// Returns documents report template.
        /// </summary>
        Document GetDefaultDocumentsTemplate();

        /// <summary>
        /// Returns account report template.
        /// </summary>
        Document GetDefaultAccountTemplate();

        /// <summary>
        /// Returns quotes report template.
        /// </summary>
        Document GetDefaultQuotesTemplate();
    }
}
