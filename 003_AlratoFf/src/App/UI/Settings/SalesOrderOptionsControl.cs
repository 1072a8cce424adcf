/*
 * Pairs the sales order options view with its controller, which ControlBase makes once through
 * CreateController on first use and hands the view's load to.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Default options of sales orders: the shared document options.
    /// </summary>
    public class SalesOrderOptionsControl : DocumentOptionsBaseControl, ISalesOrderOptionsView
    {
        protected override ControlControllerBase CreateController()
        {
            return new SalesOrderOptionsController(this);
        }

        /// <summary>
        /// Gives the cached controller back with the type that CreateController returns.
        /// </summary>
        public new SalesOrderOptionsController Controller
        {
            get { return (SalesOrderOptionsController) base.Controller; }
        }
    }
}
