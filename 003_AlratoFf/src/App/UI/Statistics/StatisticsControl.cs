/*
 * Statistics area view holding a TurnoverControl and a CashflowControl, each docked to fill its
 * own tab. The base class makes the StatisticsController through CreateController.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Statistics;

namespace Alrato.Ff.App.UI.Statistics
{
    /// <summary>
    /// The Statistics area: the turnover chart and the cash-flow page on tabs. The area's
    /// controller hands out no child controllers; each page makes its own.
    /// </summary>
    public class StatisticsControl : ControlBase, IStatisticsView
    {
        private TabControl tabs;
        private TurnoverControl turnoverControl1;
        private CashflowControl cashflowControl1;

        public StatisticsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new StatisticsController(this);
        }

        public new StatisticsController Controller
        {
            get { return (StatisticsController) base.Controller; }
        }

        #endregion

        /// <summary>
        /// Docks the control to fill a new tab page and appends that page after the existing tabs.
        /// </summary>
        private static TabPage AddPage(TabControl tabs, string text, Control page)
        {
            var tab = new TabPage(text);
            page.Dock = DockStyle.Fill;
            tab.Controls.Add(page);
            tabs.TabPages.Add(tab);
            return tab;
        }

        /// <summary>
        /// The tabs follow the order of the AddPage calls: Turnover, then Cash flow.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabs = new TabControl();
            this.turnoverControl1 = new TurnoverControl();
            this.cashflowControl1 = new CashflowControl();
            this.tabs.Name = "tabs";
            this.tabs.Dock = DockStyle.Fill;
            this.turnoverControl1.Name = "turnoverControl1";
            this.cashflowControl1.Name = "cashflowControl1";
            AddPage(this.tabs, "Turnover", this.turnoverControl1);
            AddPage(this.tabs, "Cash flow", this.cashflowControl1);
            this.Controls.Add(this.tabs);
            this.Size = new System.Drawing.Size(800, 450);
        }
    }
}
