/*
 * Shows a prepared report one page at a time as a bitmap and passes Print, Export and Close to the
 * controller, which calls back into Print and Export to get the printer settings or the PDF file
 * name. ShowDocument has to run first: it builds the print document from the report, and ShowPage
 * uses that print document and the report's pages to draw the chosen page, set the page label and
 * enable the navigation buttons. The page index, the print document and the page image are shared
 * by these methods, and the old image and print document are disposed when they are replaced and
 * in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Reporting;
using PerpetuumSoft.Reporting.Components;
using Document = PerpetuumSoft.Reporting.DOM.Document;
using Page = PerpetuumSoft.Reporting.DOM.Page;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The print preview: the rendered document's pages one at a time with page navigation; the
    /// tools Print, Export (PDF) and Close go to the controller, which asks back for the print
    /// dialog and the file to export to.
    /// </summary>
    public class PrintPreviewControl : ControlBase, IPrintPreviewView
    {
        /// <summary>
        /// Dots per inch of the page bitmap: a size in millimetres is divided by 25.4 and
        /// multiplied by this, so an A4 width of 210 mm becomes round(8.268 × 96) = 794 pixels.
        /// </summary>
        private const float Resolution = 96f;

        private ToolStrip toolStrip;
        private ToolStripButton print;
        private ToolStripButton export;
        private ToolStripButton firstPage;
        private ToolStripButton previousPage;
        private ToolStripLabel page;
        private ToolStripButton nextPage;
        private ToolStripButton lastPage;
        private ToolStripButton close;
        private Panel pagePanel;
        private PictureBox pagePicture;

        private Document document;
        private ReportPrintDocument printDocument;
        /// <summary>
        /// Zero-based page on screen, which ShowPage keeps within 0..PageCount-1, or 0 when there
        /// are no pages.
        /// </summary>
        private int pageIndex;

        public PrintPreviewControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new PrintPreviewController(this);
        }

        public new PrintPreviewController Controller
        {
            get { return (PrintPreviewController) base.Controller; }
        }

        #endregion

        #region IPrintPreviewView

        public void ShowDocument(Document document)
        {
            // The previous print document is disposed before a new one takes its place.
            if (printDocument != null)
                printDocument.Dispose();
            this.document = document;
            printDocument = new ReportPrintDocument();
            printDocument.Source = ReportingUtils.GetPreparedReportSlot(document);
            printDocument.DocumentName = document.Name ?? string.Empty;
            // Besides drawing the first page, this resets the label and the navigation buttons for
            // the new page count.
            ShowPage(0);
        }

        /// <summary>
        /// Returns false with null settings when the dialog is cancelled; otherwise the controller
        /// gets the dialog's settings, including the page range the user chose.
        /// </summary>
        public bool Print(out PrinterSettings settings)
        {
            using (var dialog = new PrintDialog())
            {
                dialog.UseEXDialog = true;
                dialog.AllowSomePages = true;
                // With no document shown, the page range is left at the dialog's defaults.
                if (printDocument != null)
                {
                    dialog.PrinterSettings.MinimumPage = 1;
                    dialog.PrinterSettings.MaximumPage = PageCount;
                    dialog.PrinterSettings.FromPage = 1;
                    dialog.PrinterSettings.ToPage = PageCount;
                }
                // When the control is hidden, the dialog opens without an owner window.
                bool chosen = (Visible ? dialog.ShowDialog(this) : dialog.ShowDialog()) == DialogResult.OK;
                settings = chosen ? dialog.PrinterSettings : null;
                return chosen;
            }
        }

        public bool Export(out string fileName)
        {
            return Export(null, out fileName);
        }

        /// <summary>
        /// The suggestion is a name without extension, and ".pdf" is appended to it; with null, the
        /// dialog opens with no file name.
        /// </summary>
        public bool Export(string suggestedFileName, out string fileName)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "PDF (*.pdf)|*.pdf";
                dialog.DefaultExt = "pdf";
                if (suggestedFileName != null)
                    dialog.FileName = suggestedFileName + ".pdf";
                bool chosen = dialog.ShowDialog(this) == DialogResult.OK;
                fileName = chosen ? dialog.FileName : null;
                return chosen;
            }
        }

        #endregion

        /// <summary>
        /// 0 before ShowDocument has run.
        /// </summary>
        private int PageCount
        {
            get { return printDocument == null ? 0 : printDocument.PageCount; }
        }

        /// <summary>
        /// Draws the page with the given index (kept within the document) on a sheet of paper.
        /// </summary>
        private void ShowPage(int index)
        {
            int count = PageCount;
            // Clamps the index: with 5 pages, 7 becomes 4 and -1 becomes 0; with 0 pages, Math.Min
            // gives -1 and Math.Max raises it to 0.
            pageIndex = Math.Max(0, Math.Min(index, count - 1));
            // The picture box lets go of the old bitmap before it is disposed, so it never holds a
            // disposed image.
            Image old = pagePicture.Image;
            pagePicture.Image = null;
            if (old != null)
                old.Dispose();
            if (count > 0)
            {
                // A rendered document's pages give the sheet's size; a template's are A4.
                Page current = pageIndex < document.Pages.Count ? document.Pages[pageIndex] : null;
                double width = current != null ? current.Width : 210;
                double height = current != null ? current.Height : 297;
                var bitmap = new Bitmap((int) Math.Round(width / 25.4 * Resolution), (int) Math.Round(height / 25.4 * Resolution));
                bitmap.SetResolution(Resolution, Resolution);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    // The page is drawn on the white background, and the gray frame is drawn
                    // afterwards so that it stays on top of the page content.
                    printDocument.DrawPage(pageIndex, graphics);
                    graphics.DrawRectangle(Pens.Gray, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
                }
                pagePicture.Image = bitmap;
            }
            // Shows a 1-based page number, or "Page 0 of 0" for an empty document.
            page.Text = string.Format("Page {0} of {1}", count == 0 ? 0 : pageIndex + 1, count);
            firstPage.Enabled = previousPage.Enabled = pageIndex > 0;
            // With 0 pages, 0 < -1 is false, so all four navigation buttons end up disabled.
            nextPage.Enabled = lastPage.Enabled = pageIndex < count - 1;
            // Each newly shown page starts scrolled to its top-left corner.
            pagePanel.AutoScrollPosition = Point.Empty;
        }

        private void toolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Matches on the item Name set by CreateTool; the label and the separator match no
            // case, so clicking them does nothing.
            switch (e.ClickedItem.Name)
            {
                case "FirstPage":
                    ShowPage(0);
                    break;
                case "PreviousPage":
                    ShowPage(pageIndex - 1);
                    break;
                case "NextPage":
                    ShowPage(pageIndex + 1);
                    break;
                case "LastPage":
                    ShowPage(PageCount - 1);
                    break;
                case "Print":
                case "Export":
                case "Close":
                    Controller.OnToolClick(e.ClickedItem.Name);
                    break;
            }
        }

        /// <summary>
        /// Frees the print document and the current page bitmap, which this control owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (printDocument != null)
                    printDocument.Dispose();
                if (pagePicture.Image != null)
                    pagePicture.Image.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The key becomes the item's Name, which toolStrip_ItemClicked switches on; the caption is
        /// only the visible text.
        /// </summary>
        private static ToolStripButton CreateTool(string key, string caption)
        {
            var tool = new ToolStripButton(caption);
            tool.Name = key;
            return tool;
        }

        /// <summary>
        /// The picture box sizes itself to the bitmap, so the auto-scrolling panel shows scroll
        /// bars when a page is larger than the view.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.print = CreateTool("Print", "Print");
            this.export = CreateTool("Export", "Export to PDF");
            this.firstPage = CreateTool("FirstPage", "|<");
            this.previousPage = CreateTool("PreviousPage", "<");
            this.page = new ToolStripLabel();
            this.nextPage = CreateTool("NextPage", ">");
            this.lastPage = CreateTool("LastPage", ">|");
            this.close = CreateTool("Close", "Close");
            this.pagePanel = new Panel();
            this.pagePicture = new PictureBox();
            this.SuspendLayout();
            this.page.Name = "page";
            this.close.Alignment = ToolStripItemAlignment.Right;
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
                this.print, this.export, new ToolStripSeparator(), this.firstPage, this.previousPage, this.page,
                this.nextPage, this.lastPage, this.close });
            this.toolStrip.ItemClicked += toolStrip_ItemClicked;
            this.pagePicture.Name = "pagePicture";
            this.pagePicture.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pagePicture.Location = new Point(12, 12);
            this.pagePanel.Name = "pagePanel";
            this.pagePanel.Dock = DockStyle.Fill;
            this.pagePanel.AutoScroll = true;
            this.pagePanel.BackColor = SystemColors.AppWorkspace;
            this.pagePanel.Controls.Add(this.pagePicture);
            this.Controls.Add(this.pagePanel);
            this.Controls.Add(this.toolStrip);
            this.Size = new Size(860, 760);
            this.ResumeLayout(false);
        }
    }
}
