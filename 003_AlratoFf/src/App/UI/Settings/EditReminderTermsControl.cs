/*
 * Builds its editors in code and binds each to a property of the reminder terms by name, with
 * SetEditingObject switching the terms being edited. Three combo boxes take their choices from the
 * company profile: reminder number series, e-mail templates and document layouts of the requested
 * types. The currency's edit mask decides how many decimals the fee shows, and the functions box
 * is attached to both messages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Editor of one set of reminder terms: name, title, fee and interest, days of credit, the
    /// number series, layout and e-mail template of the reminders and their two messages.
    /// </summary>
    public class EditReminderTermsControl : BoundControlBase, IEditReminderTermsView
    {
        private TableLayoutPanel table;
        private WinfraTextEditor name;
        private WinfraTextEditor title;
        private WinfraNumericEditor fee;
        private WinfraNumericEditor interestRate;
        private WinfraNumericEditor daysCredit;
        private WinfraComboEditor numberSeries;
        private WinfraComboEditor layout;
        private WinfraComboEditor emailTemplate;
        private WinfraTextEditor message1;
        private WinfraTextEditor message2;
        private TemplateFunctionsBox functions;

        public EditReminderTermsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new EditReminderTermsController(this);
        }

        public new EditReminderTermsController Controller
        {
            get { return (EditReminderTermsController) base.Controller; }
        }

        #endregion

        #region IEditReminderTermsView

        public void SetDataBinding(ReminderTerms reminderTerms)
        {
            SetEditingObject(reminderTerms);
        }

        /// <summary>
        /// The number series list is narrowed to reminder series, while every e-mail template of
        /// the profile is offered.
        /// </summary>
        public void LoadCompanyProfileData(CompanyProfile companyProfile)
        {
            LoadChoices(numberSeries, () => ReminderNumberSeries(companyProfile), false);
            LoadChoices(emailTemplate, () => companyProfile.EmailTemplates, false);
        }

        public void RegisterTemplateFunction(string functionName, string caption)
        {
            functions.Register(functionName, caption);
        }

        /// <summary>
        /// Only layouts of the given types are offered, as chosen by
        /// LayoutListController.GetLayouts.
        /// </summary>
        public void LoadDocumentLayouts(CompanyProfile companyProfile, DocumentLayoutTypes types)
        {
            LoadChoices(layout, () => LayoutListController.GetLayouts(companyProfile, types), false);
        }

        public void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed)
        {
            // The decimals of the amount follow the currency's edit mask, e.g. "-nnnnnnnnn.nn".
            int point = editMask == null ? -1 : editMask.LastIndexOf('.');
            // Only the fee follows the currency, so the interest rate keeps its own decimals.
            fee.DecimalPlaces = point < 0 ? 0 : editMask.Length - point - 1;
        }

        #endregion

        /// <summary>
        /// Returns a new list holding only series used for reminders, in profile order, and it is
        /// empty when the profile has none.
        /// </summary>
        private static IEnumerable ReminderNumberSeries(CompanyProfile companyProfile)
        {
            var series = new List<NumberSeries>();
            foreach (NumberSeries s in companyProfile.NumberSeries)
                if (s.Usage == NumberSeriesType.Reminder)
                    series.Add(s);
            return series;
        }

        /// <summary>
        /// Appends one row at the current RowCount, so rows follow the call order, from Name in row
        /// 0 to Function in row 10.
        /// </summary>
        private void AddRow(string caption, Control editor)
        {
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            editor.Dock = DockStyle.Fill;
            table.Controls.Add(editor, 1, row);
        }

        /// <summary>
        /// Days of credit is a nullable integer with no minimum, so it may be left empty, unlike
        /// the fee and interest rate, which are decimals.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.name = new WinfraTextEditor();
            this.title = new WinfraTextEditor();
            this.fee = new WinfraNumericEditor();
            this.interestRate = new WinfraNumericEditor();
            this.daysCredit = new WinfraNumericEditor();
            this.numberSeries = new WinfraComboEditor();
            this.layout = new WinfraComboEditor();
            this.emailTemplate = new WinfraComboEditor();
            this.message1 = new WinfraTextEditor();
            this.message2 = new WinfraTextEditor();
            this.functions = new TemplateFunctionsBox();
            this.SuspendLayout();
            this.table.Dock = DockStyle.Top;
            this.table.AutoSize = true;
            this.table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.table.Padding = new Padding(6);
            this.name.Name = "name";
            this.title.Name = "title";
            this.fee.Name = "fee";
            this.fee.NumericType = NumericType.Decimal;
            this.interestRate.Name = "interestRate";
            this.interestRate.NumericType = NumericType.Decimal;
            this.daysCredit.Name = "daysCredit";
            this.daysCredit.NumericType = NumericType.Integer;
            this.daysCredit.Nullable = true;
            this.numberSeries.Name = "numberSeries";
            this.layout.Name = "layout";
            this.emailTemplate.Name = "emailTemplate";
            this.message1.Name = "message1";
            this.message1.Multiline = true;
            this.message1.Height = 60;
            this.message2.Name = "message2";
            this.message2.Multiline = true;
            this.message2.Height = 60;
            AddRow("Name", name);
            AddRow("Title", title);
            AddRow("Fee", fee);
            AddRow("Interest rate %", interestRate);
            AddRow("Days of credit", daysCredit);
            AddRow("Number series", numberSeries);
            AddRow("Layout", layout);
            AddRow("E-mail template", emailTemplate);
            AddRow("Message 1", message1);
            AddRow("Message 2", message2);
            AddRow("Function", functions);
            this.functions.Attach(message1);
            this.functions.Attach(message2);
            Bind(name, "Name");
            Bind(title, "Title");
            Bind(fee, "Fee");
            Bind(interestRate, "InterestRatePercent");
            Bind(daysCredit, "DaysCredit");
            Bind(numberSeries, "NumberSeries");
            Bind(layout, "Layout");
            Bind(emailTemplate, "EmailTemplate");
            Bind(message1, "Message1");
            Bind(message2, "Message2");
            this.AutoScroll = true;
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(460, 420);
            this.ResumeLayout(false);
            // Nothing to edit until terms are chosen in the list.
            SetEditingObject(null);
        }
    }
}
