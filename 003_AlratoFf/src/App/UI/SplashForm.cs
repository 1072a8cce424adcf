/*
 * Startup window showing the program name and the current step, reached through ISplashFormView;
 * it has no controller on either interface.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;

namespace Alrato.Ff.App.UI
{
    /// <summary>
    /// The window shown while the program starts: its name and the step it is at.
    /// </summary>
    public class SplashForm : Form, ISplashFormView
    {
        private Label titleLabel;
        private Label stateLabel;

        public SplashForm()
        {
            InitializeComponent();
            titleLabel.Text = Alrato.Ff.App.Logic.Properties.Resources.ApplicationName;
        }

        /// <summary>
        /// The splash has no logic of its own.
        /// </summary>
        public FormControllerBase Controller
        {
            get { return null; }
        }

        /// <summary>
        /// Returns null as well, so a caller going through IView also gets no controller.
        /// </summary>
        ControllerBase IView.Controller
        {
            get { return null; }
        }

        public void ReportState(string state)
        {
            stateLabel.Text = state;
            // Refresh repaints at once, so the new step shows while startup work keeps the UI
            // thread busy.
            stateLabel.Refresh();
        }

        public void CloseForm()
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.titleLabel = new Label();
            this.stateLabel = new Label();
            this.SuspendLayout();
            this.titleLabel.Dock = DockStyle.Fill;
            this.titleLabel.Font = new Font(this.Font.FontFamily, 20F, FontStyle.Bold);
            this.titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.stateLabel.Dock = DockStyle.Bottom;
            this.stateLabel.Height = 30;
            this.stateLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.stateLabel);
            this.BackColor = Color.FromArgb(233, 241, 251);
            this.ClientSize = new Size(400, 200);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "SplashForm";
            this.ResumeLayout(false);
        }
    }
}
