/*
 * Shows one application message in a view hosted on a form and decides whether that form may be
 * closed. LoadMessage stores the message, gives it to the view, and shows the form's close box
 * only when the message allows closing. OnFirstTimeVisible hooks the form's FormClosing event.
 * There, a user close is cancelled for messages that hide the close box, unless OnClose has set
 * allowClose first. A link click either closes the form, for the Close link, or is passed to
 * LinkClicked subscribers, who may change whether the link opens.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using System;
    using System.Windows.Forms;

    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Alrato.Common.CommonService;

    using Entities = Core.Entities;
    using Alrato.Data;

    public class ApplicationMessageController : ControlControllerBase
    {
        /// <summary>
        /// Set by LoadMessage and read by View_OnFormClosing for its ShowClose flag.
        /// </summary>
        private ApplicationMessage message;

        public ApplicationMessageController(IApplicationMessageView view)
            : base(view)
        {
        }

        public IApplicationMessageView View
        {
            get
            {
                return (IApplicationMessageView)base.View;
            }
        }

        public ApplicationMessage Message
        {
            get
            {
                return this.message;
            }
        }

        public void LoadMessage(ApplicationMessage value)
        {
            message = value;
            View.LoadMessage(value);
            // The form's ControlBox follows ShowClose, so the title-bar close button is shown only
            // for closable messages.
            FormController.View.ControlBox = value.ShowClose;
        }

        public event EventHandler<LinkClickedEventArgs> LinkClicked;

        public event EventHandler Close;

        /// <summary>
        /// Called when the User Control is Visible 
        /// but not shown to the user the first time to override this method.
        /// </summary>
        public override void OnFirstTimeVisible()
        {
            base.OnFirstTimeVisible();
            // The closing handler is attached here rather than in the constructor, because it
            // needs the hosting form's view.
            FormController.View.FormClosing += View_OnFormClosing;   
        }

        private void View_OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // if reason CloseReason not close --> Cancel
            if (!allowClose)
            {
                // Only closes the user starts are blocked, and only when the message's ShowClose
                // is false. Closes for other CloseReason values are let through.
                if (e.CloseReason == CloseReason.UserClosing && !message.ShowClose)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Stays false until OnClose sets it, which lets a close from code pass the FormClosing
        /// check even when the message hides the close box.
        /// </summary>
        private bool allowClose = false;

        #region Event handling

        /// <summary>
        /// Fires the close event on the form and closes it.
        /// </summary>
        public void OnClose()
        {
            // Close subscribers are notified before allowClose is set and the form is closed.
            if (Close != null)
                Close(this, EventArgs.Empty);
            allowClose = true;
            CloseForm();
        }

        public void OnLinkClicked(string linkRef, string linkText, out bool openLink, out bool addToVisitedLinks)
        {
            // The link reference Close is reserved. It closes the form, and the link is neither
            // opened nor added to visited links.
            if (linkRef == "Close")
            {
                addToVisitedLinks = false;
                openLink = false;
                OnClose();
            }
            else
            {LinkClickedEventArgs e = new LinkClickedEventArgs(linkRef, linkText, linkRef.StartsWith("http"), false);
            // Other links start with OpenLink true when the reference begins with http and false
            // otherwise (for example "mailto:a"), and AddToVisitedLinks false. Handlers may change
            // both values.
            if (LinkClicked != null)
                LinkClicked(this, e);
            // Whatever values the handlers left in the event args are returned through the out
            // parameters.
            openLink = e.OpenLink;
            addToVisitedLinks = e.AddToVisitedLinks;}
        }
        #endregion
    }
}
