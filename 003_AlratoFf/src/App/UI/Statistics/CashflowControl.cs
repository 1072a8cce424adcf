/*
 * Hosts the cash-flow view: CreateController pairs the control with a new CashflowController given
 * this control as its view, and the Controller property casts the base class's controller to that
 * type.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Statistics;

namespace Alrato.Ff.App.UI.Statistics
{
    /// <summary>
    /// The cash-flow page; its controller offers nothing yet, so the page stays empty.
    /// </summary>
    public class CashflowControl : ControlBase, ICashflowView
    {
        public CashflowControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CashflowController(this);
        }

        /// <summary>
        /// Hides the base property with new, so callers get the typed controller; the cast fails if
        /// the base holds another type.
        /// </summary>
        public new CashflowController Controller
        {
            get { return (CashflowController) base.Controller; }
        }

        #endregion

        private void InitializeComponent()
        {
            this.Size = new System.Drawing.Size(800, 450);
        }
    }
}
