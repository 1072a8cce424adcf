/*
 * Shows an exception's message and, on request, its full text; Send and Close go to the
 * controller. The controller is built with the boot strapper given to the constructor.
 * LoadException fills both texts, and the details box stays hidden until the link is clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The "unexpected error" window: the message, the exception's details behind "Show more",
    /// Send (the error report window) and Close.
    /// </summary>
    public class UnhandledExceptionControl : ControlBase, IUnhandledExceptionView
    {
        private readonly IBootStrapper bootStrapper;
        private PictureBox icon;
        private Label message;
        private LinkLabel showMore;
        private TextBox details;
        private FlowLayoutPanel buttons;
        private Button send;
        private Button close;

        /// <summary>
        /// The boot strapper is only kept here and passed on to the controller.
        /// </summary>
        public UnhandledExceptionControl(IBootStrapper bootStrapper)
        {
            this.bootStrapper = bootStrapper;
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new UnhandledExceptionController(this, bootStrapper);
        }

        public new UnhandledExceptionController Controller
        {
            get { return (UnhandledExceptionController) base.Controller; }
        }

        #endregion

        public void LoadException(Exception exception, string message)
        {
            // A null or empty message falls back to the exception's own message, so the exception
            // must not be null.
            this.message.Text = string.IsNullOrEmpty(message) ? exception.Message : message;
            // Normalises line ends: "a\r\nb\nc" first becomes "a\nb\nc", so CRLF is not doubled,
            // and then becomes "a\r\nb\r\nc" on Windows, which the multiline box shows as three
            // lines.
            details.Text = exception.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        private void showMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Each click toggles the details and switches the link between its show-more and
            // show-less texts.
            details.Visible = !details.Visible;
            showMore.Text = details.Visible ? Strings.ErrorMessageShowLess : Strings.ErrorMessageShowMore;
        }

        private void InitializeComponent()
        {
            this.icon = new PictureBox();
            this.message = new Label();
            this.showMore = new LinkLabel();
            this.details = new TextBox();
            this.buttons = new FlowLayoutPanel();
            this.send = new Button();
            this.close = new Button();
            this.SuspendLayout();
            this.icon.Image = SystemIcons.Error.ToBitmap();
            this.icon.SizeMode = PictureBoxSizeMode.CenterImage;
            this.icon.Dock = DockStyle.Left;
            this.icon.Width = 56;
            this.message.Name = "message";
            this.message.Dock = DockStyle.Top;
            this.message.Height = 60;
            this.message.Padding = new Padding(4, 8, 4, 0);
            this.showMore.Name = "showMore";
            this.showMore.Text = Strings.ErrorMessageShowMore;
            this.showMore.Dock = DockStyle.Top;
            this.showMore.LinkClicked += showMore_LinkClicked;
            this.details.Name = "details";
            this.details.Multiline = true;
            this.details.ReadOnly = true;
            this.details.WordWrap = false;
            this.details.ScrollBars = ScrollBars.Both;
            this.details.Dock = DockStyle.Fill;
            this.details.Visible = false;
            this.send.Name = "send";
            this.send.Text = "Send error report";
            this.send.AutoSize = true;
            this.send.Click += (s, e) => Controller.OnSend();
            this.close.Name = "close";
            this.close.Text = "Close";
            this.close.Click += (s, e) => Controller.OnClose();
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.close);
            this.buttons.Controls.Add(this.send);
            this.Controls.Add(this.details);
            this.Controls.Add(this.showMore);
            this.Controls.Add(this.message);
            this.Controls.Add(this.icon);
            this.Controls.Add(this.buttons);
            this.Size = new Size(480, 300);
            this.ResumeLayout(false);
        }
    }
}
