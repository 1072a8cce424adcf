/*
 * Builds the main window and wires each area to its view and to the ShellController. The
 * constructor first lays out the controls, then creates the controller, then adds the areas and
 * shows Documents. Each area's view comes from the boot strapper and sits on its own page in the
 * content panel; only one page is visible at a time. Through IShellView the controller reaches the
 * area controllers and the warning bar. Its link clicks and the form's load, shown and closing
 * events are passed back to the controller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Customers;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.Logic.Exceptions;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.App.Logic.Products;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Statistics;
using Alrato.WinForms;
using Resources = Alrato.Ff.App.Logic.Properties.Resources;

namespace Alrato.Ff.App.UI
{
    /// <summary>
    /// The main window: the six areas as navigation on the left, the chosen area's view beside it and
    /// the warning bar above. Each area view is made through the boot strapper; an area whose view
    /// this program does not (yet) have shows an empty page.
    /// </summary>
    public class ShellForm : Form, IShellView
    {
        private readonly IBootStrapper bootStrapper;
        private readonly ShellController controller;
        /// <summary>
        /// Areas in the order they were added, which is also their order in the navigation.
        /// </summary>
        private readonly List<Area> areas = new List<Area>();
        /// <summary>
        /// Null until the constructor's first ShowArea call.
        /// </summary>
        private Area activeArea;

        private MenuStrip menuStrip;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem exitMenuItem;
        private ToolStrip navigation;
        private Panel warningBar;
        private PictureBox warningIcon;
        private LinkLabel warningLabel;
        private Panel content;

        /// <summary>
        /// Kept so that the typed controller properties below can reach each area's view directly.
        /// </summary>
        private readonly Area documents;
        private readonly Area customers;
        private readonly Area products;
        private readonly Area journals;
        private readonly Area statistics;
        private readonly Area settings;

        /// <summary>
        /// InitializeComponent must run before AddArea, which adds pages to the content panel and
        /// buttons to the navigation. MainForm is set before any area view is created.
        /// </summary>
        public ShellForm(IBootStrapper bootStrapper)
        {
            this.bootStrapper = bootStrapper;
            InitializeComponent();
            WinfraUserControl.MainForm = this;
            controller = new ShellController(this, bootStrapper);

            // The navigation follows the order of these calls (Documents, Journals, Customers,
            // Products, Statistics, Settings), not the order of the fields.
            documents = AddArea("Documents", typeof(IDocumentsView));
            journals = AddArea("Journals", typeof(IJournalsView));
            customers = AddArea("Customers", typeof(ICustomersView));
            products = AddArea("Products", typeof(IProductsView));
            statistics = AddArea("Statistics", typeof(IStatisticsView));
            settings = AddArea("Settings", typeof(ISettingsView));
            ShowArea(documents);
        }

        #region Areas

        /// <summary>
        /// One area: its navigation button and its page, which holds the area's view when there is one.
        /// </summary>
        private class Area
        {
            public ToolStripButton Button;
            public Control Page;
            public IControlView View;
        }

        /// <summary>
        /// A ViewNotFoundException leaves View null, and other exceptions from CreateView propagate
        /// out of the constructor. The page is the view itself when it is a Control, or otherwise a
        /// new empty Panel. The page starts hidden, and the page and the button both take the
        /// area's text as their Name.
        /// </summary>
        private Area AddArea(string text, Type viewType)
        {
            var area = new Area();
            try
            {
                area.View = (IControlView) bootStrapper.CreateView(viewType);
            }
            catch (ViewNotFoundException)
            {
            }
            area.Page = area.View as Control ?? new Panel();
            area.Page.Dock = DockStyle.Fill;
            area.Page.Visible = false;
            area.Page.Name = text;
            content.Controls.Add(area.Page);
            area.Button = new ToolStripButton(text);
            area.Button.Name = text;
            // The anonymous handler captures this area, so each button shows its own page.
            area.Button.Click += delegate { ShowArea(area); };
            navigation.Items.Add(area.Button);
            areas.Add(area);
            return area;
        }

        /// <summary>
        /// Showing the current area again does nothing. The new page is made visible and brought to
        /// front before the old one is hidden. Afterwards exactly one button, the active area's, is
        /// checked.
        /// </summary>
        private void ShowArea(Area area)
        {
            if (activeArea == area)
                return;
            area.Page.Visible = true;
            area.Page.BringToFront();
            if (activeArea != null)
                activeArea.Page.Visible = false;
            activeArea = area;
            foreach (Area a in areas)
                a.Button.Checked = a == area;
        }

        /// <summary>
        /// Matches by reference. Areas with no view never match, so a null view, or one that is not
        /// an area's, throws ArgumentException.
        /// </summary>
        private Area GetArea(IControlView view)
        {
            foreach (Area area in areas)
                if (area.View != null && area.View == view)
                    return area;
            throw new ArgumentException("Not a valid view", "view");
        }

        /// <summary>
        /// Null when the area has no view or its view's controller is not a T.
        /// </summary>
        private static T AreaController<T>(Area area) where T : class
        {
            return area.View == null ? null : area.View.Controller as T;
        }

        #endregion

        #region IShellView

        public ShellController Controller
        {
            get { return controller; }
        }

        FormControllerBase IFormView.Controller
        {
            get { return controller; }
        }

        ControllerBase IView.Controller
        {
            get { return controller; }
        }

        /// <summary>
        /// These six properties can return null for an area whose view was not found, so callers
        /// must check.
        /// </summary>
        public DocumentsController DocumentsController
        {
            get { return AreaController<DocumentsController>(documents); }
        }

        public CustomersController CustomersController
        {
            get { return AreaController<CustomersController>(customers); }
        }

        public StatisticsController StatisticsController
        {
            get { return AreaController<StatisticsController>(statistics); }
        }

        public SettingsController SettingsController
        {
            get { return AreaController<SettingsController>(settings); }
        }

        public JournalsController JournalsController
        {
            get { return AreaController<JournalsController>(journals); }
        }

        public ProductsController ProductsController
        {
            get { return AreaController<ProductsController>(products); }
        }

        /// <summary>
        /// Shows the message (lines; a leading "[WarningIcon]" as the warning icon) in the bar with
        /// the links that act on it; an empty message hides the bar.
        /// </summary>
        public void SetWarningMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                warningBar.Visible = false;
                return;
            }
            // The prefix includes its trailing space. For example, "[WarningIcon] Trial ends"
            // shows the icon with the text "Trial ends".
            const string icon = "[WarningIcon] ";
            bool withIcon = message.StartsWith(icon, StringComparison.Ordinal);
            warningIcon.Visible = withIcon;
            if (withIcon)
                message = message.Substring(icon.Length);

            // The text and link ranges are rebuilt on every call, so the old ranges must go first.
            warningLabel.Links.Clear();
            // The trailing newline puts the first link on a new line. Because the text then ends
            // in NewLine, AddLink adds no spacer before that first link.
            string text = message + Environment.NewLine;
            text = AddLink(text, "Order a licence", "BuyLicense");
            text = AddLink(text, "Register a licence key", "BuyLicenseOffline");
            // The unpaid-invoices link appears only when the message contains that resource text.
            if (message.Contains(Resources.WarningMessageUnpaidInvoices))
                text = AddLink(text, "Show unpaid invoices", "ShowUnpaidInvoices");
            warningLabel.Text = text;
            // With the 6 + 6 padding, the bar is 12 pixels taller than the label's preferred
            // height.
            warningBar.Height = warningLabel.PreferredHeight + warningBar.Padding.Vertical;
            warningBar.Visible = true;
        }

        /// <summary>
        /// The link starts at the text's length after any spacer. For example, with a two-character
        /// newline, "Hi" gives "Hi\r\n", so the first link starts at 4 with length 15. The text is
        /// then 19 long and does not end in a newline, so three spaces make it 22, and the second
        /// link starts at 22.
        /// </summary>
        private string AddLink(string text, string linkText, string command)
        {
            if (!text.EndsWith(Environment.NewLine))
                text += "   ";
            warningLabel.Links.Add(text.Length, linkText.Length, command);
            return text + linkText;
        }

        private void warningLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // LinkData is always the command string AddLink stored, which makes the cast hold.
            controller.OnInfoLabelLinkClicked((string) e.Link.LinkData);
        }

        #endregion

        #region ICompositeView

        public void Activate(IControlView view)
        {
            // Throws ArgumentException for a view that is not one of the areas' views.
            ShowArea(GetArea(view));
        }

        /// <summary>
        /// Whether the area is offered in the navigation.
        /// </summary>
        public bool IsVisible(IControlView view)
        {
            return GetArea(view).Button.Visible;
        }

        public void SetVisible(IControlView view, bool visible)
        {
            // Changes only the button. A page that is already showing stays visible.
            GetArea(view).Button.Visible = visible;
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            // The base call raises Load, so the form's Load handlers run before the controller's
            // OnFormLoad.
            base.OnLoad(e);
            controller.OnFormLoad();
        }

        /// <summary>
        /// The controller's start (company and licence checks, wizards) comes after the Shown
        /// event's other handlers, so the splash is closed by then.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            controller.OnFormShown();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The controller gets the same arguments after the FormClosing handlers, so it sees
            // their Cancel value and can change it.
            base.OnFormClosing(e);
            controller.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            controller.OnFormClosed();
        }

        /// <summary>
        /// Docked controls are laid out from the last added to the first. The menu takes the top
        /// edge, the navigation the left below it, and the warning bar the top of what is left. The
        /// content fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.fileMenu = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.navigation = new ToolStrip();
            this.warningBar = new Panel();
            this.warningIcon = new PictureBox();
            this.warningLabel = new LinkLabel();
            this.content = new Panel();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += delegate { this.controller.ExitApplication(); };
            this.fileMenu.Text = "&File";
            this.fileMenu.DropDownItems.Add(this.exitMenuItem);
            this.menuStrip.Items.Add(this.fileMenu);
            // 
            // navigation
            // 
            this.navigation.Dock = DockStyle.Left;
            this.navigation.GripStyle = ToolStripGripStyle.Hidden;
            this.navigation.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.navigation.Padding = new Padding(4);
            this.navigation.Width = 120;
            // 
            // warningBar
            // 
            this.warningIcon.Image = SystemIcons.Warning.ToBitmap();
            this.warningIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            this.warningIcon.Dock = DockStyle.Left;
            this.warningIcon.Width = 40;
            this.warningLabel.Dock = DockStyle.Fill;
            // Mono's LinkLabel clips its text where a top-aligned layout puts it: a text centred
            // in a taller label loses the top of its first line. The bar's padding gives the margin.
            this.warningLabel.TextAlign = ContentAlignment.TopLeft;
            this.warningLabel.Name = "warningLabel";
            this.warningLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.warningLabel_LinkClicked);
            this.warningBar.BackColor = Color.FromArgb(255, 244, 196);
            this.warningBar.Dock = DockStyle.Top;
            this.warningBar.Height = 48;
            this.warningBar.Padding = new Padding(0, 6, 0, 6);
            this.warningBar.Visible = false;
            this.warningBar.Controls.Add(this.warningLabel);
            this.warningBar.Controls.Add(this.warningIcon);
            // 
            // content
            // 
            this.content.Dock = DockStyle.Fill;
            this.content.BackColor = Color.FromArgb(233, 241, 251);
            // 
            // ShellForm
            // 
            this.Controls.Add(this.content);
            this.Controls.Add(this.warningBar);
            this.Controls.Add(this.navigation);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.ClientSize = new Size(1100, 980);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "ShellForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
