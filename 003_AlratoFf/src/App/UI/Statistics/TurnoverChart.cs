/*
 * Paints the chart on screen through OnPaint, or into an EMF+ metafile through GetMetafile; both
 * call Draw with their target rectangle. Draw scans every amount to size a value axis that
 * includes zero, rounds the axis ends to a step from NiceStep, and measures the widest tick label
 * to place the plot. It then draws the legend, the grid with its labels, the columns and the axes.
 * Setting Data or FormatString invalidates the control, so the next paint uses the new value.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;

namespace Alrato.Ff.App.UI.Statistics
{
    /// <summary>
    /// A column chart of the turnover per month, drawn with System.Drawing: Data holds one row per
    /// series (its name in the "Series" column) and the amounts of the months in the columns "1" to
    /// "12"; the series stand side by side in each month, with a legend and a value axis in the
    /// currency's format.
    /// </summary>
    public class TurnoverChart : Control
    {
        /// <summary>
        /// Series take their colour by row index modulo six, so a seventh series reuses the first
        /// colour.
        /// </summary>
        private static readonly Color[] palette =
        {
            Color.FromArgb(31, 56, 100), Color.FromArgb(91, 155, 213), Color.FromArgb(237, 125, 49),
            Color.FromArgb(112, 173, 71), Color.FromArgb(255, 192, 0), Color.FromArgb(165, 165, 165)
        };

        /// <summary>
        /// Starts as an empty table so Draw works before any Data is set; a later table needs the
        /// same column layout, since Draw reads the amounts and captions by column index.
        /// </summary>
        private DataTable data = CreateData();
        private string formatString = "#,##0.00";

        public TurnoverChart()
        {
            // Double buffering avoids flicker, and ResizeRedraw repaints everything on resize,
            // because every position depends on the size.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
        }

        /// <summary>
        /// An empty table of the chart's form: the series name and the twelve months.
        /// </summary>
        public static DataTable CreateData()
        {
            var table = new DataTable("Turnover");
            table.Columns.Add("Series", typeof(string));
            // Column 0 is Series, so column index month holds that month; each caption is the
            // current culture's short month name, drawn under the month's group.
            for (int month = 1; month <= 12; month++)
                table.Columns.Add(month.ToString(CultureInfo.InvariantCulture), typeof(decimal)).Caption =
                    CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month);
            return table;
        }

        public DataTable Data
        {
            get { return data; }
            set
            {
                // A null table is replaced by an empty one, so Draw never sees null.
                data = value ?? CreateData();
                Invalidate();
            }
        }

        /// <summary>
        /// The format of the amounts on the value axis.
        /// </summary>
        public string FormatString
        {
            get { return formatString; }
            set
            {
                formatString = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, ClientRectangle);
        }

        /// <summary>
        /// The chart drawn at the given size as a vector image (for the chart report).
        /// </summary>
        public Metafile GetMetafile(int width, int height)
        {
            Metafile metafile;
            // The Metafile constructor needs a reference device context for its resolution; a 1x1
            // bitmap supplies one, and its handle is released before drawing starts.
            using (var reference = new Bitmap(1, 1))
            using (Graphics referenceGraphics = Graphics.FromImage(reference))
            {
                IntPtr hdc = referenceGraphics.GetHdc();
                try
                {
                    metafile = new Metafile(hdc, new Rectangle(0, 0, width, height), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                }
                finally
                {
                    referenceGraphics.ReleaseHdc(hdc);
                }
            }
            using (Graphics g = Graphics.FromImage(metafile))
                Draw(g, new Rectangle(0, 0, width, height));
            // The caller owns the returned metafile and must dispose it.
            return metafile;
        }

        public void Draw(Graphics g, Rectangle bounds)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillRectangle(Brushes.White, bounds);
            int seriesCount = data.Rows.Count;
            Font font = Font;

            // The value axis: from the lowest to the highest amount (zero always shown) in round steps.
            decimal min = 0, max = 0;
            foreach (DataRow row in data.Rows)
                for (int month = 1; month <= 12; month++)
                {
                    decimal value = Value(row, month);
                    min = Math.Min(min, value);
                    max = Math.Max(max, value);
                }
            // Min and max both start at zero, so they only meet when every amount is zero; this
            // keeps NiceStep off log(0) and toY off a zero divisor. Then max 1 gives step 0.2 and
            // ticks 0 to 1.
            if (max == min)
                max = min + 1;
            // Example: amounts from -120 to 930 give a rough step of 210, a step of 250, and an
            // axis from -250 to 1000.
            decimal step = NiceStep((max - min) / 5);
            min = Math.Floor(min / step) * step;
            max = Math.Ceiling(max / step) * step;

            float labelWidth = 0;
            // The widest tick label sets the left margin for both the legend and the plot.
            for (decimal tick = min; tick <= max; tick += step)
                labelWidth = Math.Max(labelWidth, g.MeasureString(tick.ToString(formatString), font).Width);
            float lineHeight = font.GetHeight(g);

            // The legend along the top.
            float x = bounds.Left + labelWidth + 16;
            float legendTop = bounds.Top + 6;
            for (int i = 0; i < seriesCount; i++)
            {
                string name = Convert.ToString(data.Rows[i]["Series"]);
                using (var brush = new SolidBrush(palette[i % palette.Length]))
                    g.FillRectangle(brush, x, legendTop + lineHeight / 2 - 5, 10, 10);
                g.DrawString(name, font, Brushes.Black, x + 14, legendTop);
                // Each legend entry is a 10 px swatch, its name, and a 16 px gap.
                x += 14 + g.MeasureString(name, font).Width + 16;
            }

            // Leaves room for the legend above and the month captions below; when the bounds are
            // too small, only the legend is drawn.
            var plot = new RectangleF(bounds.Left + labelWidth + 12, legendTop + lineHeight + 10,
                bounds.Width - labelWidth - 24, bounds.Height - 2 * lineHeight - 28);
            if (plot.Width <= 0 || plot.Height <= 0)
                return;
            // Maps an amount to y: min lands on plot.Bottom and max on plot.Top, since screen y
            // grows downwards.
            Func<decimal, float> toY = value => plot.Bottom - (float) ((value - min) / (max - min)) * plot.Height;

            var right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
            var center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near };
            using (var grid = new Pen(Color.FromArgb(220, 220, 220)))
                for (decimal tick = min; tick <= max; tick += step)
                {
                    float y = toY(tick);
                    g.DrawLine(grid, plot.Left, y, plot.Right, y);
                    // The label box is centred on the grid line and right-aligned just left of the
                    // plot.
                    g.DrawString(tick.ToString(formatString), font, Brushes.DimGray, new RectangleF(bounds.Left, y - lineHeight, labelWidth + 8, 2 * lineHeight), right);
                }

            // The columns of the series side by side in each month.
            float group = plot.Width / 12;
            // Each month gets a twelfth of the plot width, and the columns share 80% of it,
            // leaving 10% on each side. Example: a 60 px group with 3 series gives 16 px columns,
            // the first starting 6 px in.
            float barWidth = seriesCount == 0 ? 0 : group * 0.8f / seriesCount;
            float zero = toY(0);
            for (int month = 1; month <= 12; month++)
            {
                float groupLeft = plot.Left + (month - 1) * group;
                for (int i = 0; i < seriesCount; i++)
                {
                    float y = toY(Value(data.Rows[i], month));
                    // Columns grow from the zero line, up for positive and down for negative
                    // amounts, so the top is the smaller y and the height is the distance between
                    // them.
                    var bar = new RectangleF(groupLeft + group * 0.1f + i * barWidth, Math.Min(y, zero), barWidth, Math.Abs(zero - y));
                    using (var brush = new SolidBrush(palette[i % palette.Length]))
                        g.FillRectangle(brush, bar.X, bar.Y, bar.Width, bar.Height);
                }
                g.DrawString(data.Columns[month].Caption, font, Brushes.Black, new RectangleF(groupLeft, plot.Bottom + 4, group, lineHeight + 2), center);
            }
            // The zero line and the value axis are drawn last, over the columns.
            g.DrawLine(Pens.Gray, plot.Left, zero, plot.Right, zero);
            g.DrawLine(Pens.Gray, plot.Left, plot.Top, plot.Left, plot.Bottom);
        }

        private static decimal Value(DataRow row, int month)
        {
            object value = row[month];
            // DBNull or any non-decimal cell counts as zero, for both the axis range and the
            // column height.
            return value is decimal ? (decimal) value : 0;
        }

        /// <summary>
        /// 1, 2, 2.5 or 5 times a power of ten, at least the rough step.
        /// </summary>
        private static decimal NiceStep(decimal rough)
        {
            // The rough step is positive here, because Draw only calls this with max above min.
            decimal magnitude = (decimal) Math.Pow(10, Math.Floor(Math.Log10((double) rough)));
            foreach (decimal factor in new[] { 1m, 2m, 2.5m, 5m, 10m })
                if (magnitude * factor >= rough)
                    return magnitude * factor;
            return magnitude * 10;
        }
    }
}
