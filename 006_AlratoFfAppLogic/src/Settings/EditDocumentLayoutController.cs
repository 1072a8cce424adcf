/*
 * Edits one document layout at a time. The constructor registers the document template functions
 * and fills the view with the templates, header templates and styles from the reporting service's
 * template source. LoadLayout sets the layout being edited and binds it to the view. The logo
 * commands change that layout's logo inside a transaction and rebind it. LoadLayout must come
 * before either logo command, since both use current.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;
using static DataObjects.NET.Session;

namespace Alrato.Ff.App.Logic.Settings
{
  public class EditDocumentLayoutController : ControlControllerBase
  {
    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IEditDocumentLayoutView View { get { return (IEditDocumentLayoutView) base.View; } }

    /// <summary>
    /// Initializes a new instance of <see cref="EditDocumentLayoutController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public EditDocumentLayoutController(IEditDocumentLayoutView view)
      : base(view)
    {
      foreach (string func in Core.Reporting.DocumentReportContext.GetDocumentFunctions()) {
        view.RegisterTemplateFunction(func, func);
      }

      Core.Reporting.ITemplateSource src = ReportingService.TemplateSource;
      View.LoadAvailableTemplatesAndStyles(src.GetTemplates(), src.GetHeaderTemplates(), src.GetStyles());
    }

    /// <summary>
    /// Layout being edited; only LoadLayout sets it, and it is null until then.
    /// </summary>
    private DocumentLayout current;

    public void LoadLayout(DocumentLayout layout)
    {
      current = layout;
      View.SetDataBinding(current);
    }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      View.LoadCompanyProfile(companyProfile);
      base.OnLoadCompanyProfile(companyProfile);
    }

    public void OnChooseLogo()
    {
      // A null result means no file was chosen, and nothing changes.
      string filename = View.BrowseForLogo("*.jpg;*.png;*.gif;*.bmp");
      if (filename != null)
      {
        FileStream fsLogo = null;
        // A false result from TryExecTransactionally shows the error message instead of leaving an
        // exception uncaught.
        if (!TryExecTransactionally(delegate
                                      {
                                        fsLogo = new FileStream(filename, FileMode.Open, FileAccess.Read);
                                        current.Logo = Image.FromStream(fsLogo);
                                        View.SetDataBinding(current);
                                      }, false))
        {
          MessageBox.Show(View, Properties.Resources.FailedToLoadPictureMessage,
                          FormController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // The stream is declared outside the delegate so it can be closed here whether or not
        // loading succeeded.
        if (fsLogo != null)
        {
          fsLogo.Close();
        }
      }
    }

    public void OnClearLogo()
    {
      // The view is rebound after the logo is cleared so that it shows the layout without a logo.
      ExecTransactionally(delegate
                            {
                              current.Logo = null;
                              View.SetDataBinding(current);
                            });
    }
  }
}
