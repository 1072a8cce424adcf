/*
 * Finds report layouts and style sheets and returns them as parsed Document objects. Every lookup
 * goes through GetResource. It reads a .rst file under the application base directory if one
 * exists, otherwise an embedded resource of this assembly, and caches the text. GetTemplate adds a
 * theme-specific search on top of that, falling back step by step to the unthemed template. The
 * listing methods scan disk folders and embedded resource names to offer the theme and style
 * choices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Localization;
using Alrato.Ff.Reports.Properties;
using Document = PerpetuumSoft.Reporting.DOM.Document;

namespace Alrato.Ff.Reports
{
    public class ReportTemplateSource : ITemplateSource
    {
        /// <summary>
        /// Shared instance. The constructor is also public, so other instances can exist, and each
        /// one has its own cache.
        /// </summary>
        private static readonly ReportTemplateSource instance = new ReportTemplateSource();

        /// <summary>
        /// Maps folder-plus-name keys to raw template XML rather than parsed documents, so each
        /// caller gets a freshly loaded Document. Lookups that find nothing are not stored, so they
        /// search the disk and resources again on the next call.
        /// </summary>
        private readonly Dictionary<string, string> cache = new Dictionary<string, string>();
        private readonly string basePath;

        public static ReportTemplateSource Instance
        {
            get { return instance; }
        }

        public ReportTemplateSource()
        {
            // Disk overrides are resolved against the application's base directory, not the
            // current working directory.
            basePath = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Returns null when neither a disk file nor an embedded resource exists, and callers use
        /// that null to move on to their next fallback.
        /// </summary>
        private Document GetResource(string folder, string name)
        {
            string documentXml;
            var docKey = String.Concat(folder, Path.DirectorySeparatorChar, name);
            if (!cache.TryGetValue(docKey, out documentXml))
            {
                string folderPath = Path.Combine(basePath, folder);
                string filePath = Path.Combine(folderPath, name + ".rst");
                Stream st;
                // A file on disk wins over an embedded resource of the same name, so deployed .rst
                // files replace built-in ones.
                if (File.Exists(filePath))
                {
                    st = new FileStream(
                        filePath,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.Read);
                }
                else
                {

                    //Strongly typed resources look up does not allow spaces and '-'
                    var nameParts = name.Split(Path.DirectorySeparatorChar);
                    // Only folder segments are rewritten. The last segment, the file name, keeps
                    // its spaces and dashes. For example, "Clean Boxes\Invoice" becomes the
                    // resource "Alrato.Ff.Reports.Templates.Clean_Boxes.Invoice.rst", assuming a
                    // Templates folder name.
                    for (int i = 0; i < nameParts.Length - 1; i++)
                    {
                        nameParts[i] = nameParts[i].Replace(" ", "_").Replace("-", "_");
                    }
                    // Directory separators in the folder become dots, matching the dotted form of
                    // manifest resource names.
                    string resName = "Alrato.Ff.Reports." 
                        + folder.Replace(Path.DirectorySeparatorChar, '.')
                        + "." 
                        + String.Join(".", nameParts)
                        + ".rst";

                    st = Assembly
                        .GetExecutingAssembly()
                        .GetManifestResourceStream(resName);
                }
                if (st == null)
                {
                    return null;
                }
                using (var sr = new StreamReader(st, Encoding.UTF8))
                {
                    documentXml = sr.ReadToEnd();
                }
                cache.Add(docKey, documentXml);
            }
            return ReportingUtils.LoadFromString(documentXml);
        }

        public Document GetStyleDocument(string name)
        {
            // A null or empty name selects the default style.
            if (string.IsNullOrEmpty(name))
            {
                name = Strings.DefaultStyleName;
            }
            // An unknown style falls back to the default one, so the result is null only if the
            // default style is missing too.
            return GetResource(Resources.StylesFolderName, name)
                   ?? GetResource(Resources.StylesFolderName, Strings.DefaultStyleName);
        }

        public string[] GetTemplates()
        {
            return GetTemplates(string.Empty);
        }

        public string[] GetHeaderTemplates()
        {
            return GetTemplates(Resources.HeaderTemplatesFolderName);
        }

        /// <summary>
        /// The two built-in names come first. After them comes each folder under the on-disk
        /// templates directory that holds at least one .rst file in its subFolderName subdirectory,
        /// except the header folder (compared case-insensitively). An empty subFolderName checks
        /// the theme folder itself.
        /// </summary>
        private string[] GetTemplates(string subFolderName)
        {
            List<String> retVal = new List<String>();
            retVal.Add(Strings.DefaultTemplatesName);
            retVal.Add("Clean Boxes");

            var templatesFolder = Path.Combine(basePath, Resources.TemplatesFolderName);
            if (Directory.Exists(templatesFolder))
            {
                foreach(var subFolder in Directory.GetDirectories(templatesFolder))
                {
                    var name = Path.GetFileName(subFolder);
                    if(String.Equals(name, Resources.HeaderTemplatesFolderName,StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }
                    var path = Path.Combine(subFolder, subFolderName);
                    if(Directory.Exists(path) && Directory.GetFiles(path, "*.rst").Length > 0)
                    {
                        retVal.Add(name);
                    }
                }
            }
            return retVal.ToArray();
        }

        public Document GetDefaultTemplate(Alrato.Ff.Core.Entities.Document document)
        {
            var themeName = document.DocumentLayout.TemplateResolved;
            // The default templates name is passed as the fallback, so a theme without the
            // document-specific file can still supply its general layout.
            return GetTemplate(string.Empty, themeName, GetTemplateName(document),  Strings.DefaultTemplatesName);
        }

        public Document GetDefaultPageHeader(Alrato.Ff.Core.Entities.Document document)
        {
            var themeName = document.DocumentLayout.PageHeaderTemplateResolved;
            return GetTemplate(Resources.HeaderTemplatesFolderName, themeName, GetTemplateName(document),
                Strings.DefaultTemplatesName);
        }

        /// <summary>
        /// Maps the document's runtime type to a template file name. Unmatched types get the
        /// default templates name.
        /// </summary>
        private static string GetTemplateName(Alrato.Ff.Core.Entities.Document document)
        {
            var retVal = Strings.DefaultTemplatesName;
            if (document is Invoice)
            {
                retVal = "Invoice";
            }
            else if (document is DeliveryNote)
            {
                retVal = "DeliveryNote";
            }
            else if (document is Quote)
            {
                retVal = "Quote";
            }
            else if (document is CreditNote)
            {
                retVal = "CreditNote";
            }
            else if (document is SalesOrder)
            {
                retVal = "SalesOrderConfirmation";
            }
            else if (document is Reminder)
            {
                retVal = "Reminder";
            }

            return retVal;
        }

        public Document GetDefaultTurnoverTemplate()
        {
            return GetReportTemplate(string.Empty, "Turnover");
        }

        public Document GetDefaultDocumentsTemplate()
        {
            return GetReportTemplate(string.Empty, "Documents");
        }

        public Document GetDefaultAccountTemplate()
        {
            return GetReportTemplate(string.Empty, "Account");
        }

        public Document GetDefaultQuotesTemplate()
        {
            return GetReportTemplate(string.Empty, "Quotes");
        }

        public Document GetReportTemplate(string themeName, string templateName)
        {
            return GetTemplate(string.Empty, themeName, templateName);
        }

        public string[] GetStyles()
        {
            var retVal = new List<string>();
            const string embeddedStylesPrefix = "Alrato.Ff.Reports.Styles.";

            // Embedded styles are listed first; for example "Alrato.Ff.Reports.Styles.Blue.rst"
            // yields "Blue".
            foreach (var resName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if(resName.StartsWith(embeddedStylesPrefix))
                {
                    retVal.Add(
                        Path.GetFileNameWithoutExtension(
                            resName.Substring(embeddedStylesPrefix.Length)));
                }
            }
            var stylesFolderPath = Path.Combine(basePath, Resources.StylesFolderName);
            if(Directory.Exists(stylesFolderPath))
            {
                foreach (var filePath in Directory.GetFiles(stylesFolderPath))
                {
                    // Cutting off the folder prefix leaves a leading separator, which
                    // GetFileNameWithoutExtension drops. Names already known from embedded
                    // resources are skipped.
                    string name = Path.GetFileNameWithoutExtension(filePath.Substring(stylesFolderPath.Length));
                    if (!retVal.Contains(name))
                    {
                        retVal.Add(name);
                    }
                }
            }
            return retVal.ToArray();
        }

        private Document GetTemplate(string subFolder, string themeName, string templateName)
        {
            // Report templates get no fallback name, so only the themed file, the theme-named file
            // and the unthemed file are tried.
            return GetTemplate(subFolder, themeName, templateName, null);            
        }

        private Document GetTemplate(string subFolder, string themeName, string templateName, string fallbackTemplateName)
        {
            if (string.IsNullOrEmpty(themeName))
            {
                themeName = Strings.DefaultTemplatesName;
            }
            var templatesPath = Resources.TemplatesFolderName;
            // With an empty subFolder this is just the theme name; for page headers it becomes the
            // theme plus the header folder.
            var folder = Path.Combine(themeName, subFolder);
            // The themed search is skipped when the folder is the default theme itself
            // (case-insensitive), and the lookup goes straight to the unthemed template below.
            if (!string.IsNullOrEmpty(folder) && !string.Equals(Strings.DefaultTemplatesName, folder, StringComparison.InvariantCultureIgnoreCase))
            {
                // Search order for theme "Clean Boxes" and an invoice, relative to the templates
                // folder: "Clean Boxes\Invoice", then "Clean Boxes\" plus the fallback name, then
                // a file named "Clean Boxes" itself, and finally the unthemed "Invoice".
                var retVal = GetResource(templatesPath,
                                        string.Format("{0}\\{1}", folder, templateName));
                if(retVal != null)
                {
                    return retVal;
                }
                if(!string.IsNullOrEmpty(fallbackTemplateName))
                {
                    retVal = GetResource(templatesPath,
                                        string.Format("{0}\\{1}", folder, fallbackTemplateName));
                    if(retVal != null)
                    {
                        return retVal;
                    }
                }
                retVal = GetResource(templatesPath, folder);
                if(retVal != null)
                {
                    return retVal;
                }
            }
            // Unthemed lookup of the template by name in the templates folder, or in its header
            // subfolder for page headers. This can still return null.
            return GetResource(Path.Combine(templatesPath, subFolder), templateName);
        }

    }
}
