/*
 * Lets the user turn cloud backup on or off and ask for a password resend for an email address. On
 * load, the check box shows the stored OnlineBackup setting and the text box takes the email of
 * the first stored credential. Each toggle is written straight back to the user settings, while
 * the resend button passes the typed address to the controller this control creates.
 */
using System;

namespace Alrato.Ff.App.UI.Settings
{
    
   
	public class EditCloudBackupSettingsControl : ControlBase, Logic.Settings.IEditCloudBackupSettingsView
    {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private Infragistics.Win.Misc.UltraButton sendEmail;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor CloudBackup;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor emailTextBox;

		public EditCloudBackupSettingsControl()
		{
			InitializeComponent();

			//Labels
			sendEmail.Text = Localization.Strings.ResendPassword;
		}

		public Logic.Settings.EditCloudBackupSettingsController Controller
		{
			get
			{
				// Casts the controller built by CreateController, so the cast holds only while
				// that override returns an EditCloudBackupSettingsController.
				return (Logic.Settings.EditCloudBackupSettingsController)base.Controller;
			}
		}

        protected override Logic.ControlControllerBase CreateController()
		{
			return new Logic.Settings.EditCloudBackupSettingsController(this);
		}

		

		private void EditBackupSettingsControl_Load(object sender, EventArgs e)
		{
			CloudBackup.Text = Localization.Dialogs.CloudBackup;
			CloudBackup.Checked = Logic.UserSettings.Default.OnlineBackup;

			// With no data connection, or no credentials, the email box keeps whatever text it
			// already had.
			if (Logic.DataContext.DataConnection != null)
			{
				Common.CommonService.Credentials[] creds = Logic.DataContext.DataConnection.GetCredentials();

				if (creds != null && creds.Length > 0)
				{
					emailTextBox.Text = creds[0].Email;
				}
			}

			//Labels
			CloudBackup.Text = Localization.Dialogs.CloudBackup;
			sendEmail.Text = Localization.Strings.ResendPassword;
		}

		private void CloudBackup_CheckedChanged(object sender, EventArgs e)
		{
			Logic.UserSettings.Default.OnlineBackup = CloudBackup.Checked;
			// Both settings follow the one check box, so enabling cloud backup also sets
			// ShowEncPasswordDialog, and saving here persists every toggle at once.
			Logic.UserSettings.Default.ShowEncPasswordDialog = CloudBackup.Checked;
			Logic.UserSettings.Default.Save();
		}

		private void sendEmail_Click(object sender, EventArgs e)
		{
			// The text goes to the controller unchecked, so an empty box sends an empty string.
			this.Controller.GenerateReport(emailTextBox.Text);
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
			this.sendEmail = new Infragistics.Win.Misc.UltraButton();
			this.CloudBackup = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.emailTextBox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.CloudBackup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emailTextBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.bm.SetBindingExpression(this.tableLayoutPanel1, null);
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 164F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 121F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 391F));
			this.tableLayoutPanel1.Controls.Add(this.sendEmail, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.CloudBackup, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.emailTextBox, 2, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(676, 32);
			this.tableLayoutPanel1.TabIndex = 7;
			// 
			// sendEmail
			// 
			this.sendEmail.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.bm.SetBindingExpression(this.sendEmail, null);
			this.sendEmail.Location = new System.Drawing.Point(171, 4);
			this.sendEmail.Name = "sendEmail";
			this.sendEmail.Size = new System.Drawing.Size(107, 23);
			this.sendEmail.TabIndex = 18;
			this.sendEmail.Text = "Resend password";
			this.sendEmail.Click += new System.EventHandler(this.sendEmail_Click);
			// 
			// CloudBackup
			// 
			this.CloudBackup.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.bm.SetBindingExpression(this.CloudBackup, null);
			this.CloudBackup.Location = new System.Drawing.Point(3, 4);
			this.CloudBackup.Name = "CloudBackup";
			this.CloudBackup.Size = new System.Drawing.Size(158, 23);
			this.CloudBackup.TabIndex = 15;
			this.CloudBackup.Text = "Cloud backup enabled?";
			this.CloudBackup.CheckedChanged += new System.EventHandler(this.CloudBackup_CheckedChanged);
			// 
			// emailTextBox
			// 
			this.emailTextBox.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.bm.SetBindingExpression(this.emailTextBox, null);
			this.emailTextBox.Location = new System.Drawing.Point(288, 5);
			this.emailTextBox.Name = "emailTextBox";
			this.emailTextBox.Size = new System.Drawing.Size(385, 21);
			this.emailTextBox.TabIndex = 16;
			// 
			// EditCloudBackupSettingsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.bm.SetBindingExpression(this, null);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "EditCloudBackupSettingsControl";
			this.Size = new System.Drawing.Size(676, 32);
			this.Load += new System.EventHandler(this.EditBackupSettingsControl_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.CloudBackup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emailTextBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
