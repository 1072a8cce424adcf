/*
 * Pairs the credit note options view with its controller, which ControlBase makes once through
 * CreateController on first use and hands the view's load to.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Default options of credit notes: the shared document options.
    /// </summary>
    public class CreditNoteOptionsControl : DocumentOptionsBaseControl, ICreditNoteOptionsView
    {
        protected override ControlControllerBase CreateController()
        {
            return new CreditNoteOptionsController(this);
        }

        /// <summary>
        /// Gives the cached controller back with the type that CreateController returns.
        /// </summary>
        public new CreditNoteOptionsController Controller
        {
            get { return (CreditNoteOptionsController) base.Controller; }
        }
    }
}
