/*
 * Builds a legal-information report function and seeds the default layout of each new company
 * profile so it shows that function. The list handler advertises the function name and the resolve
 * handler answers it. The resolve handler reads the company profile of the voucher being rendered
 * and joins each non-empty legal field as a "Label: value" line.
 */
using System;
using System.Text;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Properties;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Reports {

    public class DocumentReportFunctions {

        // document functions
        internal static void DocumentReportContext_OnListFunctions(object sender, ListFunctionsEventArgs e) {
            e.FunctionNames.Add(Strings.FunctionNameLegalInformation);
        }

        /// <summary>
        /// Only the legal-information name is handled; for any other name e.Value is left
        /// unchanged.
        /// </summary>
        internal static void DocumentReportContext_OnResolveFunction(object sender, ResolveFunctionEventArgs e) {
            if (e.FunctionName == Strings.FunctionNameLegalInformation) {
                // The context document is cast to Voucher, so any other document type throws
                // InvalidCastException here.
                CompanyProfile companyProfile = ((Voucher)e.Context.Document).CompanyProfile;
                var buffer = new StringBuilder();
                
                // Fields that are null or empty are skipped, so a profile with no legal data
                // yields an empty string.
                if (!String.IsNullOrEmpty(companyProfile.CompanyRegisterName))
                    Append(buffer, Resources.LayoutFunctionCompanyRegisterName, companyProfile.CompanyRegisterName);

                if (!String.IsNullOrEmpty(companyProfile.CompanyRegisterId))
                    Append(buffer, Resources.LayoutFunctionCompanyRegisterId, companyProfile.CompanyRegisterId);

                if (!String.IsNullOrEmpty(companyProfile.Director))
                    Append(buffer, Resources.LayoutFunctionDirector, companyProfile.Director);

                if (!String.IsNullOrEmpty(companyProfile.Owner))
                    Append(buffer, Resources.LayoutFunctionOwner, companyProfile.Owner);

                if (!String.IsNullOrEmpty(companyProfile.VatNumber))
                    Append(buffer, Resources.LayoutFunctionVatNumber, companyProfile.VatNumber);

                if (!String.IsNullOrEmpty(companyProfile.TaxNumber))
                    Append(buffer, Resources.LayoutFunctionTaxNumber, companyProfile.TaxNumber);

                // Each Append ends its line with a newline, so the last one is trimmed: register
                // name "A" and VAT number "B" give "<label>: A", a newline, and "<label>: B".
                // Skipping this on an empty buffer avoids a Remove with a negative start.
                if (buffer.Length > 0)
                    buffer.Remove(buffer.Length - Environment.NewLine.Length, Environment.NewLine.Length);

                e.Value = buffer.ToString();
            }
        }

        /// <summary>
        /// Writes one line such as "&lt;label&gt;: value" and ends it with Environment.NewLine,
        /// which the resolver relies on when trimming.
        /// </summary>
        private static void Append(StringBuilder result, string functionName, string value) {
            result.AppendLine(string.Format("{0}: {1}", functionName, value));
        }

        /// <summary>
        /// Only the first layout whose BasedOn is null is set; the break leaves any later root
        /// layouts and all derived layouts untouched.
        /// </summary>
        internal static void CompanyProfile_OnCreated(object sender, ObjectCreatedEventArgs<CompanyProfile> e)
        {
            foreach (var layout in e.Object.DocumentLayouts) {
                if (layout.BasedOn == null) {
                    // Footer4 receives the function name in square brackets.
                    layout.Footer4 = String.Format("[{0}]", Strings.FunctionNameLegalInformation);
                    layout.Template = Strings.DefaultTemplatesName;
                    layout.PageHeaderTemplate = Strings.DefaultTemplatesName;
                    layout.StyleSheet = Strings.DefaultStyleName;
                    break;
                }
            }
        }
    }
}
