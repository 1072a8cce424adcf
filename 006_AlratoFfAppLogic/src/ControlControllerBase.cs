/*
 * Base controller for controls hosted in a form. It resolves its shell controller, form controller
 * and context through the view's form controller; when there is no form controller it falls back
 * to a fresh ContextService. OnLoad runs OnFirstTimeVisible if the view is already visible, and
 * OnVisibleChanged runs it later otherwise. OnLoad also subscribes to company profile changes so
 * that subclasses receive the current profile and every replacement in OnLoadCompanyProfile.
 * ExportToExcel builds a one-sheet workbook, asks for a file name, fills the sheet inside a
 * transaction, saves it and opens it.
 */
using System;
using System.Diagnostics;
using DataObjects.NET;
using DataObjects.NET.Services;
using Alrato.Common;
using Alrato.Data.Exceptions;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Infragistics.Excel;
using System.Windows.Forms;

namespace Alrato.Ff.App.Logic {
	public class ControlControllerBase : ControllerBase {
		private FormControllerBase formController;
		private ContextService context;
		private bool onFirstTimeVisibleInvoked;
        private static ThreadVariable<FormControllerBase> _defaultFormController = new ThreadVariable<FormControllerBase>();

        public static ThreadVariable<FormControllerBase> DefaultFormController {
            get { return _defaultFormController; }
        }


	    public ControlControllerBase(IControlView view) : base(view) {
		}

		protected override ShellController GetShellController() {
			return View.FormController.ShellController;
		}

		public IControlView View {
			get { return (IControlView) base.View; }
		}

		public FormControllerBase FormController {
			// Cached only once a non-null form controller is found; a null result is looked up
			// again on the next read.
			get { return formController ?? (formController = View.FormController); }
		}

		public override ContextService Context {
			get {
				if (null == context) {
					var itemController = FormController;
					// Without a form controller a new ContextService is created, and it loads its
					// own company profile from the database.
					context = null == itemController ? new ContextService() : itemController.Context;
				}
				return context;
			}
			set { context = value; }
		}

		public virtual void OnLoad(EventArgs e) {
			// The flag set by the base OnFirstTimeVisible keeps OnVisibleChanged from running it a
			// second time, provided overrides call the base method.
			if (View.Visible)
				OnFirstTimeVisible();
			HookupCompanyProfileLogic();
		}

		protected virtual void HookupCompanyProfileLogic() {
			Context.CompanyProfileChanged += context_OnCompanyProfileChanged;
			// The unsubscription runs when the controller is disposed, so the shared context stops
			// calling into a disposed controller.
			Disposer.Register(() => Context.CompanyProfileChanged -= context_OnCompanyProfileChanged);
			var cp = Context.CompanyProfile;
			// The event only fires on later changes, so the profile that is already set is
			// delivered here directly.
			if (null != cp)
				OnLoadCompanyProfile(cp);
		}

		private void context_OnCompanyProfileChanged(object sender, EventArgs e) {
			// Reads the profile from the context because the event carries no value.
			OnLoadCompanyProfile(Context.CompanyProfile);
		}

		protected virtual void OnLoadCompanyProfile(CompanyProfile companyProfile) {
		}

		public virtual void OnFirstTimeVisible() {
			onFirstTimeVisibleInvoked = true;
		}

		public virtual void OnVisibleChanged(EventArgs e) {
			if (!onFirstTimeVisibleInvoked && View.Visible)
				OnFirstTimeVisible();
		}

        public void CloseForm()
        {
            View.FormController.View.Close();
        }

        protected void ExportToExcel(Action<Worksheet> exportContent)
        {
            var workbook = new Workbook(WorkbookFormat.Excel97To2003);
            // The single worksheet is named from the Product resource.
            Worksheet sheet = workbook.Worksheets.Add(Alrato.Ff.Core.Properties.Resources.Product);
            var saveFileDialog = new SaveFileDialog()
            {
                Filter = string.Format("{0} ({1})|*{1}", Logic.Properties.Resources.ExcelFiles,"*.xls"),
                CheckPathExists = true
            };

            // Cancelling the dialog returns before any content is written or saved.
            if (DialogResult.OK != saveFileDialog.ShowDialog(View)) return;
            string fileName = saveFileDialog.FileName;

            sheet.PrintOptions.PaperSize = PaperSize.A4;
            sheet.PrintOptions.Orientation = Infragistics.Excel.Orientation.Default;

            // If the content callback throws, the shell's exception handler reports it and no file
            // is saved.
            if (!TryExecTransactionally(() => exportContent(sheet), true)) 
                return;

            workbook.Save(fileName);
            try
            {
                var procStartInfo = new ProcessStartInfo(fileName)
                {
                    UseShellExecute = true
                };
                // Opens the saved file with the program the shell associates with it. A
                // Win32Exception from starting it is ignored, and the saved file is kept.
                Process.Start(procStartInfo);
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }
	}
}
