/*
 * Collects the user's name, e-mail address and comment and hands all three to the controller when
 * Send is clicked; Cancel only notifies the controller.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The error report window: the user's name, e-mail address and comment, sent to the vendor
    /// with the exception by the controller.
    /// </summary>
    public class ReportExceptionControl : ControlBase, IReportExceptionView
    {
        private Label intro;
        private TableLayoutPanel fields;
        private TextBox name;
        private TextBox email;
        private TextBox comment;
        private FlowLayoutPanel buttons;
        private Button send;
        private Button cancel;

        public ReportExceptionControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new ReportExceptionController(this);
        }

        public new ReportExceptionController Controller
        {
            get { return (ReportExceptionController) base.Controller; }
        }

        #endregion

        /// <summary>
        /// The three texts are read at the moment Send is clicked and passed exactly as typed,
        /// empty ones included.
        /// </summary>
        private void InitializeComponent()
        {
            this.intro = new Label();
            this.fields = CreateFieldTable();
            this.name = new TextBox();
            this.email = new TextBox();
            this.comment = new TextBox();
            this.buttons = new FlowLayoutPanel();
            this.send = new Button();
            this.cancel = new Button();
            this.SuspendLayout();
            this.intro.Text = "Describe what you were doing when the error occurred. The report is sent with the error's details.";
            this.intro.Dock = DockStyle.Top;
            this.intro.Height = 40;
            this.intro.Padding = new Padding(6, 6, 6, 0);
            this.name.Name = "name";
            this.email.Name = "email";
            this.comment.Name = "comment";
            this.comment.Multiline = true;
            this.comment.ScrollBars = ScrollBars.Vertical;
            this.comment.Height = 120;
            AddField(this.fields, "Name", this.name);
            AddField(this.fields, "E-mail", this.email);
            AddField(this.fields, "Comment", this.comment);
            this.send.Name = "send";
            this.send.Text = "Send";
            this.send.Click += (s, e) => Controller.OnSend(name.Text, email.Text, comment.Text);
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.Click += (s, e) => Controller.OnCancel();
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.cancel);
            this.buttons.Controls.Add(this.send);
            this.Controls.Add(this.fields);
            this.Controls.Add(this.intro);
            this.Controls.Add(this.buttons);
            this.Size = new Size(440, 280);
            this.ResumeLayout(false);
        }
    }
}
