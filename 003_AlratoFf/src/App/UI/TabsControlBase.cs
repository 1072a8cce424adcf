using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;

namespace Alrato.Ff.App.UI
{
    /// <summary>
    /// Base of the composite areas that show their views on tabs (Settings, Journals): each view is
    /// added as a page, and the pages are activated, shown and hidden through ICompositeView.
    /// </summary>
    public class TabsControlBase : ControlBase, ICompositeView
    {
        protected readonly List<TabPage> pages = new List<TabPage>();
        protected TabControl tabControl;

        protected void AddPage(Control view, string text)
        {
            var page = new TabPage(text);
            page.Name = view.Name;
            view.Dock = DockStyle.Fill;
            page.Controls.Add(view);
            pages.Add(page);
            tabControl.TabPages.Add(page);
        }

        protected TabPage GetPage(IControlView view)
        {
            foreach (TabPage page in pages)
                if (view != null && page.Controls.Contains((Control) view))
                    return page;
            throw new ArgumentException("Not a valid view", "view");
        }

        #region ICompositeView

        public void Activate(IControlView view)
        {
            TabPage page = GetPage(view);
            if (!tabControl.TabPages.Contains(page))
                SetVisible(view, true);
            tabControl.SelectedTab = page;
        }

        public bool IsVisible(IControlView view)
        {
            return tabControl.TabPages.Contains(GetPage(view));
        }

        /// <summary>
        /// Hides or shows the page's tab, in its place among the others.
        /// </summary>
        public void SetVisible(IControlView view, bool visible)
        {
            TabPage page = GetPage(view);
            if (visible == tabControl.TabPages.Contains(page))
                return;
            if (!visible)
            {
                tabControl.TabPages.Remove(page);
                return;
            }
            int index = 0;
            foreach (TabPage other in pages)
            {
                if (other == page)
                    break;
                if (tabControl.TabPages.Contains(other))
                    index++;
            }
            tabControl.TabPages.Insert(index, page);
        }

        #endregion
    }
}
