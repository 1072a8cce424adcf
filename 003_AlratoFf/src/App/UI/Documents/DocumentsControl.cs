/*
 * Documents area: AddPage asks the boot strapper for one editor per kind of document and puts a
 * button for each in a vertical strip on the left. A kind whose view can't be found keeps a hidden
 * button and a null view. ShowPage swaps the visible editor and keeps exactly the active page's
 * button checked. The IDocumentsView members hand out each page's controller, and GetController
 * picks one by the document's type. The ICompositeView members find a page by its view and throw
 * for any view that isn't one of them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.Logic.Exceptions;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The Documents area: one editor per kind of document (each made through the boot strapper, so a
    /// kind without an editor is left out), chosen by the buttons on its left.
    /// </summary>
    public class DocumentsControl : ControlBase, IDocumentsView
    {
        private readonly IBootStrapper bootStrapper;
        /// <summary>
        /// Pages in the order they were added; GetPage searches them and ShowPage updates their
        /// buttons.
        /// </summary>
        private readonly List<Page> pages = new List<Page>();
        private ToolStrip navigation;
        private Panel content;
        /// <summary>
        /// Null until ShowPage first shows a page that has a view.
        /// </summary>
        private Page activePage;
        private Page invoice;
        private Page quote;
        private Page salesOrder;
        private Page deliveryNote;
        private Page creditNote;
        private Page reminder;

        public DocumentsControl(IBootStrapper bootStrapper)
        {
            this.bootStrapper = bootStrapper;
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new DocumentsController(this);
        }

        public new DocumentsController Controller
        {
            get { return (DocumentsController) base.Controller; }
        }

        #endregion

        #region IDocumentsView

        public CreditNoteController CreditNoteController
        {
            // Null when the kind has no editor or its controller isn't of the asked type.
            get { return PageController<CreditNoteController>(creditNote); }
        }

        public InvoiceController InvoiceController
        {
            get { return PageController<InvoiceController>(invoice); }
        }

        public DeliveryNoteController DeliveryNoteController
        {
            get { return PageController<DeliveryNoteController>(deliveryNote); }
        }

        public SalesOrderController SalesOrderController
        {
            get { return PageController<SalesOrderController>(salesOrder); }
        }

        public QuoteController QuoteController
        {
            get { return PageController<QuoteController>(quote); }
        }

        public ReminderController ReminderController
        {
            get { return PageController<ReminderController>(reminder); }
        }

        public DocumentController GetController(Document document)
        {
            if (document is Invoice)
                return InvoiceController;
            if (document is CreditNote)
                return CreditNoteController;
            if (document is Quote)
                return QuoteController;
            if (document is SalesOrder)
                return SalesOrderController;
            if (document is DeliveryNote)
                return DeliveryNoteController;
            if (document is Reminder)
                return ReminderController;
            // Any other kind, or a kind without an editor, gives null.
            return null;
        }

        #endregion

        #region ICompositeView

        public void Activate(IControlView view)
        {
            ShowPage(GetPage(view));
        }

        public bool IsVisible(IControlView view)
        {
            // Throws ArgumentException through GetPage for a view not held by any page.
            return GetPage(view).Button.Visible;
        }

        public void SetVisible(IControlView view, bool visible)
        {
            GetPage(view).Button.Visible = visible;
        }

        #endregion

        #region Pages

        /// <summary>
        /// One kind of document: its button and its editor, when there is one.
        /// </summary>
        private class Page
        {
            public ToolStripButton Button;
            public IControlView View;
        }

        private Page AddPage(string text, Type viewType)
        {
            var page = new Page();
            try
            {
                // A missing view leaves View null; the page is still added with a hidden button.
                page.View = (IControlView) bootStrapper.CreateView(viewType);
            }
            catch (ViewNotFoundException)
            {
            }
            page.Button = new ToolStripButton(text);
            page.Button.Name = text;
            page.Button.Visible = page.View != null;
            // The delegate captures this page, so each button shows its own editor.
            page.Button.Click += delegate { ShowPage(page); };
            if (page.View != null)
            {
                var control = (Control) page.View;
                control.Dock = DockStyle.Fill;
                control.Visible = false;
                content.Controls.Add(control);
            }
            navigation.Items.Add(page.Button);
            pages.Add(page);
            return page;
        }

        private void ShowPage(Page page)
        {
            // Clicking the active page or a page without an editor changes nothing.
            if (activePage == page || page.View == null)
                return;
            var control = (Control) page.View;
            control.Visible = true;
            control.BringToFront();
            // The old editor is hidden only after the new one is shown; activePage is null only
            // before the first page is shown.
            if (activePage != null)
                ((Control) activePage.View).Visible = false;
            activePage = page;
            foreach (Page p in pages)
                p.Button.Checked = p == page;
        }

        private Page GetPage(IControlView view)
        {
            foreach (Page page in pages)
                if (page.View != null && page.View == view)
                    return page;
            throw new ArgumentException("Not a valid view", "view");
        }

        private static T PageController<T>(Page page) where T : class
        {
            // `as T` yields null rather than throwing when the controller is of another type.
            return page.View == null ? null : page.View.Controller as T;
        }

        #endregion

        /// <summary>
        /// Content is added before the navigation strip, so the left-docked strip docks first and
        /// the content fills what is left. Invoice is shown first; if it has no editor, no page is
        /// active until a button is clicked.
        /// </summary>
        private void InitializeComponent()
        {
            this.navigation = new ToolStrip();
            this.content = new Panel();
            this.SuspendLayout();
            this.navigation.Name = "navigation";
            this.navigation.Dock = DockStyle.Left;
            this.navigation.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.navigation.GripStyle = ToolStripGripStyle.Hidden;
            this.content.Name = "content";
            this.content.Dock = DockStyle.Fill;
            this.Controls.Add(this.content);
            this.Controls.Add(this.navigation);
            this.invoice = AddPage("Invoice", typeof(IInvoiceView));
            this.quote = AddPage("Quote", typeof(IQuoteView));
            this.salesOrder = AddPage("SalesOrder", typeof(ISalesOrderView));
            this.deliveryNote = AddPage("DeliveryNote", typeof(IDeliveryNoteView));
            this.creditNote = AddPage("CreditNote", typeof(ICreditNoteView));
            this.reminder = AddPage("Reminder", typeof(IReminderView));
            ShowPage(this.invoice);
            this.Size = new System.Drawing.Size(1100, 750);
            this.ResumeLayout(false);
        }
    }
}
