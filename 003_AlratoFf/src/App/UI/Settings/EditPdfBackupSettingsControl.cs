/*
 * Edits two settings: whether documents are exported as PDF, and the folder that receives them.
 * There is no controller; every handler reads or writes Logic.UserSettings.Default directly and
 * saves at once. Load fills the controls from the settings. The folder button's choice goes into
 * the path box, and the path box's change handler is what stores the path.
 */
using System;

namespace Alrato.Ff.App.UI.Settings
{
    
   
	public class EditPdfBackupSettingsControl : System.Windows.Forms.UserControl
    {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private Infragistics.Win.Misc.UltraLabel lblPdfPath;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor txtPdfPath;
		private Infragistics.Win.Misc.UltraButton btnChangePdfPath;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkExportDocuments;
		private System.Windows.Forms.LinkLabel lnkPdfBackupExplainedFAQ;

		public EditPdfBackupSettingsControl()
		{
			InitializeComponent();
		}
	
		private void EditBackupSettingsControl_Load(object sender, EventArgs e)
		{
			//Labels
			chkExportDocuments.Text = Localization.Dialogs.ExportDocumentsToPDF;

			// This chained assignment lets one setting drive three controls: when SavePDFs is
			// false, both the path box and the Change button are disabled.
			txtPdfPath.Enabled = btnChangePdfPath.Enabled = chkExportDocuments.Checked = App.Logic.UserSettings.Default.SavePDFs;
			lblPdfPath.Text = Localization.Dialogs.PdfPath + ":";
			txtPdfPath.Text = App.Logic.UserSettings.Default.PdfBackupDirectory;
			btnChangePdfPath.Text = Localization.Dialogs.Change;

			// With no FAQ link configured, the label is hidden, so the click handler only runs
			// when a link exists.
			if (string.IsNullOrEmpty(Localization.Links.FaqPdfBackupsSettings))
		    {
		        lnkPdfBackupExplainedFAQ.Visible = false;
		    }
		    else
		    {
                lnkPdfBackupExplainedFAQ.Text = Localization.Dialogs.PdfBackupExplainedFAQ;
            }
            
		}

		private void txtPdfPath_ValueChanged(object sender, EventArgs e)
		{
			// Runs on every edit, so a typed path is saved character by character; the folder
			// dialog's result also arrives here through the box's text.
			Logic.UserSettings.Default.PdfBackupDirectory = txtPdfPath.Text;
			Logic.UserSettings.Default.Save();
		}

		private void btnChangePdfPath_Click(object sender, EventArgs e)
		{
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog { Description = Localization.Dialogs.PdfDirectoryChooser };
            try
            {
               fbd.SelectedPath = App.Logic.Documents.Helpers.PdfArchivingHelper.PdfBackupDirectory;
            }
            catch (Common.Exceptions.UserMessageException ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, null, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                fbd.SelectedPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Galsarix\\PDF");
            }
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Cancelling the dialog leaves the stored path unchanged.
                txtPdfPath.Text = fbd.SelectedPath;
            }
		}

		private void chkExportDocuments_CheckedChanged(object sender, EventArgs e)
		{
			App.Logic.UserSettings.Default.SavePDFs = chkExportDocuments.Checked;
			App.Logic.UserSettings.Default.Save();
			// Turning export off greys out the path controls without clearing the saved folder.
			txtPdfPath.Enabled = btnChangePdfPath.Enabled = chkExportDocuments.Checked;
		}

		private void lnkPdfBackupExplainedFAQ_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
				System.Diagnostics.Process.Start(Localization.Link.Get(Localization.Links.FaqPdfBackupsSettings));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lnkPdfBackupExplainedFAQ = new System.Windows.Forms.LinkLabel();
			this.chkExportDocuments = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.btnChangePdfPath = new Infragistics.Win.Misc.UltraButton();
			this.txtPdfPath = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.lblPdfPath = new Infragistics.Win.Misc.UltraLabel();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkExportDocuments)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtPdfPath)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 4;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.lblPdfPath, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.txtPdfPath, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.btnChangePdfPath, 2, 4);
			this.tableLayoutPanel1.Controls.Add(this.chkExportDocuments, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.lnkPdfBackupExplainedFAQ, 3, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(633, 57);
			this.tableLayoutPanel1.TabIndex = 7;
			// 
			// lnkPdfBackupExplainedFAQ
			// 
			this.lnkPdfBackupExplainedFAQ.AutoSize = true;
			this.lnkPdfBackupExplainedFAQ.Location = new System.Drawing.Point(364, 0);
			this.lnkPdfBackupExplainedFAQ.Name = "lnkPdfBackupExplainedFAQ";
			this.lnkPdfBackupExplainedFAQ.Size = new System.Drawing.Size(97, 13);
			this.lnkPdfBackupExplainedFAQ.TabIndex = 14;
			this.lnkPdfBackupExplainedFAQ.TabStop = true;
			this.lnkPdfBackupExplainedFAQ.Text = "PDF Backup FAQs";
			this.lnkPdfBackupExplainedFAQ.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lnkPdfBackupExplainedFAQ.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkPdfBackupExplainedFAQ_LinkClicked);
			// 
			// chkExportDocuments
			// 
			this.chkExportDocuments.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.chkExportDocuments, 2);
			this.chkExportDocuments.Location = new System.Drawing.Point(3, 3);
			this.chkExportDocuments.Name = "chkExportDocuments";
			this.chkExportDocuments.Size = new System.Drawing.Size(232, 17);
			this.chkExportDocuments.TabIndex = 13;
			this.chkExportDocuments.Text = "Export documents as PDF when Finalized";
			this.chkExportDocuments.CheckedChanged += new System.EventHandler(this.chkExportDocuments_CheckedChanged);
			// 
			// btnChangePdfPath
			// 
			this.btnChangePdfPath.Location = new System.Drawing.Point(284, 25);
			this.btnChangePdfPath.Margin = new System.Windows.Forms.Padding(2);
			this.btnChangePdfPath.Name = "btnChangePdfPath";
			this.btnChangePdfPath.Size = new System.Drawing.Size(75, 23);
			this.btnChangePdfPath.TabIndex = 9;
			this.btnChangePdfPath.Text = "Change";
			this.btnChangePdfPath.Click += new System.EventHandler(this.btnChangePdfPath_Click);
			// 
			// txtPdfPath
			// 
			this.txtPdfPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtPdfPath.Location = new System.Drawing.Point(92, 25);
			this.txtPdfPath.Margin = new System.Windows.Forms.Padding(2);
			this.txtPdfPath.Name = "txtPdfPath";
			this.txtPdfPath.Size = new System.Drawing.Size(188, 21);
			this.txtPdfPath.TabIndex = 8;
			this.txtPdfPath.Text = "Path..";
			this.txtPdfPath.ValueChanged += new System.EventHandler(this.txtPdfPath_ValueChanged);
			// 
			// lblPdfPath
			// 
			this.lblPdfPath.AutoSize = true;
			this.lblPdfPath.Location = new System.Drawing.Point(2, 25);
			this.lblPdfPath.Margin = new System.Windows.Forms.Padding(2);
			this.lblPdfPath.MinimumSize = new System.Drawing.Size(86, 19);
			this.lblPdfPath.Name = "lblPdfPath";
			this.lblPdfPath.Size = new System.Drawing.Size(86, 19);
			this.lblPdfPath.TabIndex = 7;
			this.lblPdfPath.Text = "PDF Path";
			// 
			// EditPdfBackupSettingsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "EditPdfBackupSettingsControl";
			this.Size = new System.Drawing.Size(633, 57);
			this.Load += new System.EventHandler(this.EditBackupSettingsControl_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkExportDocuments)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtPdfPath)).EndInit();
			this.ResumeLayout(false);
		}
    }
}
