using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Editors;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The editor of one document layout: name, base layout, theme, header theme and style as the
    /// report template source lists them, logo and its alignment, the four footers (template
    /// functions are inserted from their context menu) and, for layouts with line items, the
    /// columns. Each change is saved when its editor is left or chosen.
    /// </summary>
    public partial class EditDocumentLayoutControl
    {
        /// <summary>
        /// One entry of a choice list; a null Value means "as the base layout", and its Name shows
        /// what that is.
        /// </summary>
        private class Choice
        {
            public Choice(string name, object value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; private set; }
            public object Value { get; private set; }
        }

        private string[] templates = new string[0];
        private string[] headerTemplates = new string[0];
        private string[] styles = new string[0];

        private Panel fillPanel;
        private GroupBox groupGeneral;
        private TableLayoutPanel tableGeneral;
        private WinfraTextEditor txtName;
        private LayoutBasedOnComboEditor basedOn;
        private WinfraComboEditor cmbTemplate;
        private WinfraComboEditor cmbHeaderTemplate;
        private WinfraComboEditor cmbStyle;
        private GroupBox groupLogo;
        private TableLayoutPanel tableLogo;
        private PictureBox picLogo;
        private UltraButton btnChooseLogo;
        private UltraButton btnClearLogo;
        private WinfraComboEditor cmbLogoAlignment;
        private WinfraTextEditor txtLogoText;
        private GroupBox groupFooter;
        private TableLayoutPanel tableFooter;
        private WinfraTextEditor txtFooter1;
        private WinfraTextEditor txtFooter2;
        private WinfraTextEditor txtFooter3;
        private WinfraTextEditor txtFooter4;
        private ContextMenuStrip functionsMenu;
        private UltraExpandableGroupBox groupColumns;
        private UltraCheckEditor chkPrintProductCode;
        // Spacing settings of a later version, which this version's entity has no properties for:
        // made, so ShowLayout finds it, but placed on no panel.
        private UltraExpandableGroupBox groupMiscSpace;
        private UltraCheckEditor chkPrintProductPosition;
        private UltraCheckEditor chkPrintProductQuantity;
        private UltraCheckEditor chkPrintUnit;
        private UltraCheckEditor chkHandleUnit;
        private UltraCheckEditor chkPrintTotal;
        private UltraCheckEditor chkHandleVat;
        private UltraCheckEditor chkPrintVat;
        private UltraCheckEditor chkHandleDiscount;
        private UltraCheckEditor chkPrintDiscount;
        private UltraCheckEditor chkPrintDate;
        private UltraCheckEditor chkHandleDate;
        // The column check boxes, each with the name of its ItemsDocumentLayout property as Tag.
        private UltraCheckEditor[] columns;

        /// <summary>
        /// Set while the editors are filled, so filling is not taken for a change of the user.
        /// </summary>
        private bool filling;

        public EditDocumentLayoutControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new EditDocumentLayoutController(this);
        }

        public new EditDocumentLayoutController Controller
        {
            get { return (EditDocumentLayoutController) base.Controller; }
        }

        #endregion

        #region IEditDocumentLayoutView Members

        public void SetDataBinding(DocumentLayout layout)
        {
            filling = true;
            try
            {
                // The same steps as ShowLayout, without the handler it leaves for later handle creations.
                EnableBindingManager = false;
                bool items = layout is ItemsDocumentLayout;
                groupColumns.Visible = items;
                EditingObject = layout;
                EnableBindingManager = true;
                UpdateInheriting(layout);
                basedOn.IgnoreRoot = layout;
                basedOn.Reload();
                fillPanel.Enabled = layout != null;
                if (EditingObject != null)
                {
                    bm.Fill(this);
                }
            }
            finally
            {
                filling = false;
            }
        }

        public void LoadCompanyProfile(CompanyProfile companyProfile)
        {
            basedOn.CompanyProfile = companyProfile;
            basedOn.Reload();
        }

        public string BrowseForLogo(string supportedImageTypes)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = string.Format("{0}|{0}", supportedImageTypes);
                dialog.CheckFileExists = true;
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        public void RegisterTemplateFunction(string functionName, string caption)
        {
            ToolStripItem item = functionsMenu.Items.Add(caption);
            item.Tag = functionName;
        }

        public void LoadAvailableTemplatesAndStyles(string[] templates, string[] headerTemplates, string[] styles)
        {
            this.templates = templates;
            this.headerTemplates = headerTemplates;
            this.styles = styles;
            UpdateInheriting(EditingObject as DocumentLayout);
        }

        #endregion

        /// <summary>
        /// Fills the choice lists, whose first entry shows what the layout takes from its base
        /// layout (or the default) while it sets no value of its own, shows the logo as it resolves
        /// and each column setting of the layout itself, a grey tick where it takes the base
        /// layout's.
        /// </summary>
        private void UpdateInheriting(DocumentLayout layout)
        {
            DocumentLayout basis = layout == null ? null : layout.BasedOn;
            SetChoices(cmbTemplate, basis == null ? Strings.DefaultTemplatesName : basis.TemplateResolved, templates);
            SetChoices(cmbHeaderTemplate, basis == null ? Strings.DefaultTemplatesName : basis.PageHeaderTemplateResolved, headerTemplates);
            SetChoices(cmbStyle, basis == null ? Strings.DefaultStyleName : basis.StyleSheetResolved, styles);

            var alignments = new List<Choice>();
            alignments.Add(new Choice(Inherited(AlignmentText(basis == null ? LogoAlignment.Right : basis.LogoAlignmentResolved)), null));
            foreach (LogoAlignment alignment in new[] { LogoAlignment.Left, LogoAlignment.Center, LogoAlignment.Right, LogoAlignment.Hide })
                alignments.Add(new Choice(AlignmentText(alignment), alignment));
            SetChoices(cmbLogoAlignment, alignments);

            picLogo.Image = layout == null ? null : layout.LogoResolved;
            var items = layout as ItemsDocumentLayout;
            foreach (UltraCheckEditor column in columns)
            {
                bool? value = items == null ? null : (bool?) ColumnProperty(column).GetValue(items, null);
                column.CheckState = value == null ? CheckState.Indeterminate
                    : value.Value ? CheckState.Checked : CheckState.Unchecked;
            }
        }

        private static System.Reflection.PropertyInfo ColumnProperty(UltraCheckEditor column)
        {
            return typeof(ItemsDocumentLayout).GetProperty((string) column.Tag);
        }

        private static string Inherited(string value)
        {
            return string.Format("({0})", value);
        }

        private static string AlignmentText(LogoAlignment alignment)
        {
            switch (alignment)
            {
                case LogoAlignment.Left:
                    return Strings.LogoAlignment_Left;
                case LogoAlignment.Center:
                    return Strings.LogoAlignment_Center;
                case LogoAlignment.Hide:
                    return Strings.LogoAlignment_Hidden;
                default:
                    return Strings.LogoAlignment_Right;
            }
        }

        private static void SetChoices(WinfraComboEditor editor, string inherited, string[] names)
        {
            var choices = new List<Choice> { new Choice(Inherited(inherited), null) };
            foreach (string name in names)
                choices.Add(new Choice(name, name));
            SetChoices(editor, choices);
        }

        private static void SetChoices(WinfraComboEditor editor, List<Choice> choices)
        {
            object value = editor.Value;
            editor.DataSource = choices;
            editor.Value = value;
        }

        protected override void OnEditingObjectChanged()
        {
            base.OnEditingObjectChanged();
            bm.DataSource = EditingObject;
        }

        public override void OnSave(Control singleControl)
        {
            if (bm.DataSource == null)
                return;
            bm.Save(this);
            var items = EditingObject as ItemsDocumentLayout;
            if (items != null && groupColumns.Panel.Controls.Contains(chkPrintProductCode))
                foreach (UltraCheckEditor column in columns)
                    ColumnProperty(column).SetValue(items, column.CheckState == CheckState.Indeterminate
                        ? (bool?) null : column.Checked, null);
        }

        /// <summary>
        /// Saves the edited layout and shows it again, since a new base layout changes what it
        /// takes from there.
        /// </summary>
        private void SaveChange()
        {
            if (filling || EditingObject == null)
                return;
            Save();
            SetDataBinding((DocumentLayout) EditingObject);
        }

        private void editor_Validated(object sender, EventArgs e)
        {
            SaveChange();
        }

        private void choice_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SaveChange();
        }

        private void btnChooseLogo_Click(object sender, EventArgs e)
        {
            Controller.OnChooseLogo();
        }

        private void btnClearLogo_Click(object sender, EventArgs e)
        {
            Controller.OnClearLogo();
        }

        private void functionsMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var editor = functionsMenu.SourceControl as TextBoxBase;
            if (editor == null)
                return;
            editor.SelectedText = "[" + e.ClickedItem.Tag + "]";
            SaveChange();
        }

        #region Component Designer generated code

        private static UltraLabel Label(string text)
        {
            return new UltraLabel { Text = text, AutoSize = true, Anchor = AnchorStyles.Left };
        }

        private UltraCheckEditor Column(string text, string property)
        {
            var column = new UltraCheckEditor { Text = text, AutoSize = true, ThreeState = true, Tag = property };
            column.Click += new EventHandler(this.editor_Validated);
            return column;
        }

        private WinfraComboEditor Choices(string expression)
        {
            var editor = new WinfraComboEditor();
            editor.Name = "cmb" + expression;
            editor.DisplayMember = "Name";
            editor.ValueMember = "Value";
            editor.Dock = DockStyle.Fill;
            editor.SelectionChangeCommitted += new EventHandler(this.choice_SelectionChangeCommitted);
            this.bm.SetBindingExpression(editor, expression);
            return editor;
        }

        private WinfraTextEditor TextEditor(string expression, bool multiline)
        {
            var editor = new WinfraTextEditor();
            editor.Name = "txt" + expression;
            editor.Dock = DockStyle.Fill;
            editor.Multiline = multiline;
            if (multiline)
            {
                editor.Height = 60;
                editor.ContextMenuStrip = this.functionsMenu;
            }
            editor.Validated += new EventHandler(this.editor_Validated);
            this.bm.SetBindingExpression(editor, expression);
            return editor;
        }

        private static GroupBox Group(string text, Control content)
        {
            var group = new GroupBox { Text = text, Dock = DockStyle.Top, AutoSize = true };
            content.Dock = DockStyle.Top;
            group.Controls.Add(content);
            return group;
        }

        private static TableLayoutPanel Table(int columns, int rows)
        {
            var table = new TableLayoutPanel { ColumnCount = columns, RowCount = rows, AutoSize = true };
            for (int i = 0; i < columns; i++)
                table.ColumnStyles.Add(i % 2 == 0 ? new ColumnStyle(SizeType.AutoSize) : new ColumnStyle(SizeType.Percent, 100F));
            for (int i = 0; i < rows; i++)
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            return table;
        }

        private void InitializeComponent()
        {
            this.functionsMenu = new System.Windows.Forms.ContextMenuStrip();
            this.functionsMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.functionsMenu_ItemClicked);
            this.fillPanel = new System.Windows.Forms.Panel();
            this.fillPanel.AutoScroll = true;
            this.fillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fillPanel.Name = "fillPanel";
            this.fillPanel.Enabled = false;
            // 
            // groupGeneral
            // 
            this.txtName = TextEditor("Name", false);
            this.txtName.MaxLength = 50;
            this.basedOn = new LayoutBasedOnComboEditor();
            this.basedOn.Name = "basedOn";
            this.basedOn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.basedOn.SelectionChangeCommitted += new System.EventHandler(this.choice_SelectionChangeCommitted);
            this.bm.SetBindingExpression(this.basedOn, "BasedOn");
            this.cmbTemplate = Choices("Template");
            this.cmbHeaderTemplate = Choices("PageHeaderTemplate");
            this.cmbStyle = Choices("StyleSheet");
            this.tableGeneral = Table(2, 5);
            this.tableGeneral.Controls.Add(Label("Name"), 0, 0);
            this.tableGeneral.Controls.Add(this.txtName, 1, 0);
            this.tableGeneral.Controls.Add(Label("Based on"), 0, 1);
            this.tableGeneral.Controls.Add(this.basedOn, 1, 1);
            this.tableGeneral.Controls.Add(Label("Theme"), 0, 2);
            this.tableGeneral.Controls.Add(this.cmbTemplate, 1, 2);
            this.tableGeneral.Controls.Add(Label("Header theme"), 0, 3);
            this.tableGeneral.Controls.Add(this.cmbHeaderTemplate, 1, 3);
            this.tableGeneral.Controls.Add(Label("Style"), 0, 4);
            this.tableGeneral.Controls.Add(this.cmbStyle, 1, 4);
            this.groupGeneral = Group("Layout", this.tableGeneral);
            // 
            // groupLogo
            // 
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.picLogo.Size = new System.Drawing.Size(160, 60);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.btnChooseLogo = new Infragistics.Win.Misc.UltraButton();
            this.btnChooseLogo.Text = "Choose...";
            this.btnChooseLogo.AutoSize = true;
            this.btnChooseLogo.Click += new System.EventHandler(this.btnChooseLogo_Click);
            this.btnClearLogo = new Infragistics.Win.Misc.UltraButton();
            this.btnClearLogo.Text = "Clear";
            this.btnClearLogo.AutoSize = true;
            this.btnClearLogo.Click += new System.EventHandler(this.btnClearLogo_Click);
            this.cmbLogoAlignment = Choices("LogoAlignment");
            this.txtLogoText = TextEditor("LogoText", false);
            this.txtLogoText.MaxLength = 100;
            this.tableLogo = Table(2, 3);
            this.tableLogo.Controls.Add(this.picLogo, 0, 0);
            var logoButtons = new System.Windows.Forms.FlowLayoutPanel { AutoSize = true };
            logoButtons.Controls.Add(this.btnChooseLogo);
            logoButtons.Controls.Add(this.btnClearLogo);
            this.tableLogo.Controls.Add(logoButtons, 1, 0);
            this.tableLogo.Controls.Add(Label("Alignment"), 0, 1);
            this.tableLogo.Controls.Add(this.cmbLogoAlignment, 1, 1);
            this.tableLogo.Controls.Add(Label("Logo text"), 0, 2);
            this.tableLogo.Controls.Add(this.txtLogoText, 1, 2);
            this.groupLogo = Group("Logo", this.tableLogo);
            // 
            // groupFooter
            // 
            this.txtFooter1 = TextEditor("Footer1", true);
            this.txtFooter2 = TextEditor("Footer2", true);
            this.txtFooter3 = TextEditor("Footer3", true);
            this.txtFooter4 = TextEditor("Footer4", true);
            this.tableFooter = new System.Windows.Forms.TableLayoutPanel { ColumnCount = 4, RowCount = 1, AutoSize = true };
            for (int i = 0; i < 4; i++)
                this.tableFooter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableFooter.Controls.Add(this.txtFooter1, 0, 0);
            this.tableFooter.Controls.Add(this.txtFooter2, 1, 0);
            this.tableFooter.Controls.Add(this.txtFooter3, 2, 0);
            this.tableFooter.Controls.Add(this.txtFooter4, 3, 0);
            this.groupFooter = Group("Footer (right-click inserts a field)", this.tableFooter);
            // 
            // groupColumns
            // 
            this.groupColumns = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.groupColumns.Text = "Columns";
            this.groupColumns.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupColumns.ExpandedSize = new System.Drawing.Size(400, 120);
            this.groupColumns.Size = this.groupColumns.ExpandedSize;
            this.chkPrintProductCode = Column("Print product code", "PrintProductCode");
            this.chkPrintProductPosition = Column("Print position", "PrintProductPosition");
            this.chkPrintProductQuantity = Column("Print quantity", "PrintProductQuantity");
            this.chkPrintUnit = Column("Print unit", "PrintProductUnit");
            this.chkHandleUnit = Column("Handle unit", "HandleUnit");
            this.chkPrintTotal = Column("Print total", "PrintTotal");
            this.chkHandleVat = Column("Handle VAT", "HandleVat");
            this.chkPrintVat = Column("Print VAT", "PrintVat");
            this.chkHandleDiscount = Column("Handle discount", "HandleDiscount");
            this.chkPrintDiscount = Column("Print discount", "PrintDiscount");
            this.chkPrintDate = Column("Print date", "PrintDate");
            this.chkHandleDate = Column("Handle date", "HandleDate");
            this.columns = new[] { this.chkPrintProductCode, this.chkPrintProductPosition, this.chkPrintProductQuantity,
                this.chkPrintUnit, this.chkHandleUnit, this.chkPrintTotal, this.chkHandleVat, this.chkPrintVat,
                this.chkHandleDiscount, this.chkPrintDiscount, this.chkPrintDate, this.chkHandleDate };
            for (int i = 0; i < this.columns.Length; i++)
            {
                this.columns[i].Location = new System.Drawing.Point(8 + i % 3 * 180, 4 + i / 3 * 24);
                this.groupColumns.Panel.Controls.Add(this.columns[i]);
            }
            this.groupMiscSpace = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            // 
            // fillPanel
            // 
            this.fillPanel.Controls.Add(this.groupColumns);
            this.fillPanel.Controls.Add(this.groupFooter);
            this.fillPanel.Controls.Add(this.groupLogo);
            this.fillPanel.Controls.Add(this.groupGeneral);
            // 
            // EditDocumentLayoutControl
            // 
            this.Controls.Add(this.fillPanel);
            this.Name = "EditDocumentLayoutControl";
            this.Size = new System.Drawing.Size(600, 560);
        }

        #endregion
    }
}
