using System.Windows.Forms;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic
{
    /// <summary>
    /// Controller for derived from <see cref="IFormView"/>.
    /// </summary>
    public class FormControllerBase : ControllerBase
    {
        private readonly ShellController shellController;
        private ContextService context;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormControllerBase"/> class.
        /// </summary>
        /// <param name="view">The view; must be of the type <see cref="IFormView"/></param>
        /// <param name="shellController"></param>
        public FormControllerBase(IFormView view, ShellController shellController)
            : base(view)
        {
            // May be null; GetContextService then falls back to a new ContextService.
            this.shellController = shellController;
        }

        /// <summary>
        /// Gets the service for accessing the current context.
        /// </summary>
        protected virtual ContextService GetContextService()
        {
            // Without a shell controller a separate ContextService is created, which does not
            // share the shell's context.
            if (ShellController != null)
            {
                return ShellController.Context;
            }
            return new ContextService();
        }

        /// <summary>
        /// Overrideable method, allwowing subclasses to handle the specific of the shellcontroller selection
        /// for the specific views.
        /// </summary>
        protected override ShellController GetShellController()
        {
            return shellController;
        }

        /// <summary>
        /// Gets the object <see cref="IFormView"/> interface for this controller.
        /// </summary>
        public new IFormView View
        {
            get { return (IFormView)base.View; }
        }

        /// <summary>
        /// Gets the service for accessing the current context.
        /// </summary>
        public override ContextService Context
        {
            // Created lazily on first use and cached; the setter can replace it, for example with
            // a shared context.
            get { return context ?? (context = GetContextService()); }
            set { context = value; }
        }

        /// <summary>
        /// Called when the view has been showed (shown). When this point occurs the document has been loaded in its entirety.
        /// </summary>
        public virtual void OnFormShown()
        {
        }

        /// <summary>
        /// Called when the view is loaded. When this point occurs the view has not been shown, and you should expect code
        /// to be executed that manipulates data (for instance queries DataContext.Current for JournalAccounts) 
        /// </summary>
        public virtual void OnFormLoad()
        {
        }

        /// <summary>
        /// Called when the view is closed. The view can prevent closing by setting <see cref="IFormView.CancelClose"/>.
        /// </summary>
        public virtual void OnFormClosed()
        {
        }

        /// <summary>
        /// Called when the view is closing. The view can prevent closing by setting <see cref="IFormView.CancelClose"/>.
        /// </summary>
        /// <param name="e">The event args passed by the view.</param>
        public virtual void OnFormClosing(FormClosingEventArgs e)
        {
        }

    }
}
