/*
 * Adapts the shell's print preview controller to the plugin dialog interface by re-raising its
 * Exported and Printed events with the wrapper itself as sender.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class PrintPreviewDialogWrapper : IPrintPreviewDialog
    {
        private readonly PrintPreviewController _printPreviewController;

        /// <summary>
        /// The controller holds these handlers, so it keeps the wrapper reachable for as long as
        /// the controller itself is reachable.
        /// </summary>
        public PrintPreviewDialogWrapper(PrintPreviewController printPreviewController)
        {
            _printPreviewController = printPreviewController;
            _printPreviewController.Exported += _printPreviewController_Exported;
            _printPreviewController.Printed += _printPreviewController_Printed;
        }

        private void _printPreviewController_Exported(object sender, System.EventArgs e)
        {
            // Copying the delegate first means that a handler removed after the null check cannot
            // turn the call into a null invocation.
            var handler = Exported;
            if (handler != null)
                handler(this, e);
        }

        private void _printPreviewController_Printed(object sender, System.EventArgs e)
        {
            var handler = Printed;
            if (handler != null)
                handler(this, e);
        }

        #region IPrintPreviewDialog Members

        public event System.EventHandler Closed;
        public event System.EventHandler Printed;
        public event System.EventHandler Exported;

        #endregion
    }
}
