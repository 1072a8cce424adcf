/*
 * Shows a message whose body is a markup fragment as plain text in a LinkLabel. Each a element
 * becomes a clickable range that carries its href. LoadMessage parses the body, and AppendNodes
 * builds the text and the links in one pass. A click asks the controller whether to mark the link
 * visited and whether to open its address through BootStrapper.TryOpenWeb. The Close button shows
 * only when the message allows it and reports to the controller.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Alrato.Common.CommonService;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// One message of the vendor (customer and product messages, the offer and the installation of a
    /// new release): its formatted body with its links (Snooze, Close, StartInstall, Cancel, web
    /// addresses), which go to the controller; Close when the message may be closed.
    /// </summary>
    public class ApplicationMessageControl : ControlBase, IApplicationMessageView
    {
        private LinkLabel body;
        private FlowLayoutPanel buttons;
        private Button close;

        public ApplicationMessageControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new ApplicationMessageController(this);
        }

        public new ApplicationMessageController Controller
        {
            get { return (ApplicationMessageController) base.Controller; }
        }

        #endregion

        public void LoadMessage(ApplicationMessage message)
        {
            // Links are cleared first, because they are character ranges into the previous text.
            body.Links.Clear();
            var text = new StringBuilder();
            try
            {
                var document = new XmlDocument();
                // The root wrapper lets bare text or several top-level elements parse as one
                // document. &nbsp; is undefined in XML, so it becomes its numeric form, and a null
                // body becomes an empty root.
                document.LoadXml("<root>" + (message.Body ?? string.Empty).Replace("&nbsp;", "&#160;") + "</root>");
                AppendNodes(text, document.DocumentElement);
                body.Text = text.ToString().Trim();
            }
            catch (XmlException)
            {
                // Not formatted text: shown as it is.
                body.Links.Clear();
                // A body that is not well-formed XML is shown raw, with no links.
                body.Text = message.Body;
            }
            // Set on every load, so a reused control hides Close again for a message that may not
            // be closed.
            close.Visible = message.ShowClose;
        }

        /// <summary>
        /// Appends the text of the markup, line breaks for br and p, and a link of the label for each a.
        /// </summary>
        private void AppendNodes(StringBuilder text, XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                var element = child as XmlElement;
                if (element == null)
                {
                    // Text, whitespace and CDATA are appended with CR dropped and LF turned into a
                    // space. Comments and other node kinds add nothing.
                    if (child is XmlText || child is XmlWhitespace || child is XmlSignificantWhitespace || child is XmlCDataSection)
                        text.Append(child.Value.Replace("\r", string.Empty).Replace("\n", " "));
                    continue;
                }
                string name = element.Name.ToLowerInvariant();
                if (name == "br")
                {
                    text.Append(Environment.NewLine);
                    continue;
                }
                // The start is taken before recursing, so a link covers exactly the text its
                // children add, and an a without text gets no link. For example, with "Go "
                // already appended, <a href="x">here</a> gives a link at 3 with length 4.
                int start = text.Length;
                AppendNodes(text, element);
                if (name == "a" && text.Length > start)
                {
                    LinkLabel.Link link = new LinkLabel.Link(start, text.Length - start, element.GetAttribute("href"));
                    body.Links.Add(link);
                }
                // p and div end with a line break after their content; other elements add only
                // their text.
                if (name == "p" || name == "div")
                    text.Append(Environment.NewLine);
            }
        }

        private void body_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string linkRef = (string) e.Link.LinkData;
            // The link's text is read back from the range it covers, so it matches what the user
            // clicked.
            string linkText = body.Text.Substring(e.Link.Start, e.Link.Length);
            bool openLink;
            bool addToVisitedLinks;
            // The controller's two answers decide the steps below: marking the link visited and
            // opening its address.
            Controller.OnLinkClicked(linkRef, linkText, out openLink, out addToVisitedLinks);
            if (addToVisitedLinks)
                e.Link.Visited = true;
            if (openLink)
                BootStrapper.TryOpenWeb(linkRef);
        }

        private void InitializeComponent()
        {
            this.body = new LinkLabel();
            this.buttons = new FlowLayoutPanel();
            this.close = new Button();
            this.SuspendLayout();
            this.body.Name = "body";
            this.body.Dock = DockStyle.Fill;
            this.body.BackColor = SystemColors.Window;
            this.body.LinkClicked += body_LinkClicked;
            this.close.Name = "close";
            this.close.Text = "Close";
            this.close.Click += (s, e) => Controller.OnClose();
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.close);
            this.Controls.Add(this.body);
            this.Controls.Add(this.buttons);
            this.Padding = new Padding(10);
            this.BackColor = SystemColors.Window;
            this.Size = new Size(460, 280);
            this.ResumeLayout(false);
        }
    }
}
