/*
 * Carries a clicked link's reference and text to LinkClicked handlers, together with two flags
 * they can change: whether to open the link and whether to add it to visited links. The reference
 * and text are fixed when the object is built. The sender reads the flags back after all handlers
 * have run.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using System;

    public class LinkClickedEventArgs : EventArgs
    {
        private readonly string linkRef;

        private readonly string linkText;

        /// <summary>
        /// Writable through OpenLink so a handler can overrule the initial choice set by the
        /// sender.
        /// </summary>
        private bool openLink;

        /// <summary>
        /// Writable through AddToVisitedLinks so a handler can overrule the initial choice set by
        /// the sender.
        /// </summary>
        private bool addToVisitedLinks;

        public LinkClickedEventArgs(string linkRef, string linkText, bool openLink, bool addToVisitedLinks)
        {
            this.linkRef = linkRef;
            this.linkText = linkText;
            this.openLink = openLink;
            this.addToVisitedLinks = addToVisitedLinks;
        }

        public string LinkRef
        {
            get { return linkRef; }
        }

        public string LinkText
        {
            get { return linkText; }
        }

        public bool OpenLink
        {
            get { return openLink; }
            set { openLink = value; }
        }

        public bool AddToVisitedLinks
        {
            get { return addToVisitedLinks; }
            set { addToVisitedLinks = value; }
        }
    }
}
