using System;
using System.Windows.Forms;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The template functions an editor registers, offered in a list; Insert puts the chosen one,
    /// as "[Function]", into the text box of the attached ones that had the focus last, and saves it
    /// at once, as leaving the text box does (the next click may go to the toolbar, which leaves it not).
    /// </summary>
    public class TemplateFunctionsBox : FlowLayoutPanel
    {
        private readonly ComboBox functions = new ComboBox();
        private readonly Button insert = new Button();
        private TextBox target;

        public TemplateFunctionsBox()
        {
            AutoSize = true;
            WrapContents = false;
            functions.Name = "functions";
            functions.DropDownStyle = ComboBoxStyle.DropDownList;
            functions.DisplayMember = "Name";
            functions.Width = 220;
            insert.Name = "insertFunction";
            insert.Text = "Insert";
            insert.AutoSize = true;
            insert.Click += insert_Click;
            Controls.Add(functions);
            Controls.Add(insert);
        }

        public void Register(string functionName, string caption)
        {
            functions.Items.Add(new BoundControlBase.Choice(functionName, caption));
            if (functions.SelectedIndex < 0)
                functions.SelectedIndex = 0;
        }

        public void Attach(TextBox textBox)
        {
            if (target == null)
                target = textBox;
            textBox.Enter += (s, e) => target = textBox;
        }

        private void insert_Click(object sender, EventArgs e)
        {
            var function = functions.SelectedItem as BoundControlBase.Choice;
            if (function == null || target == null || !target.Enabled)
                return;
            target.SelectedText = "[" + function.Value + "]";
            int caret = target.SelectionStart;
            ((BoundControlBase) target.GetContainerControl()).SaveChange();
            target.Focus();
            target.Select(caret, 0);
        }
    }
}
