using System.Windows.Forms;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The end of a field table (ControlBase.CreateFieldTable) that is higher than its rows: the
    /// space left goes to an empty last row, so the last field keeps its height (its caption beside
    /// its editor).
    /// </summary>
    internal static class FieldTable
    {
        public static void AddFiller(TableLayoutPanel table)
        {
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            table.Controls.Add(new Panel { Size = System.Drawing.Size.Empty, Margin = Padding.Empty }, 0, row);
        }
    }
}
