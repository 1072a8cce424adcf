namespace Alrato.Ff.App.Logic {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
	public sealed partial class UserSettings : global::System.Configuration.ApplicationSettingsBase {
		private static UserSettings defaultInstance = ((UserSettings) (global::System.Configuration.ApplicationSettingsBase.Synchronized(new UserSettings())));

		/// <summary>
		///   Provides access to this class's single instance.
		/// </summary>
		public static UserSettings Default {
			get { return defaultInstance; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("2008-01-01")]
		public global::System.DateTime LastMessageReceived {
			get { return ((global::System.DateTime) (this["LastMessageReceived"])); }
			set { this["LastMessageReceived"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Backup")]
		public string BackupDirectory {
			get { return ((string) (this["BackupDirectory"])); }
			set { this["BackupDirectory"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("5")]
		public int BackupVersionsToKeep {
			get { return ((int) (this["BackupVersionsToKeep"])); }
			set { this["BackupVersionsToKeep"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("1")]
		public int BackupMode {
			get { return ((int) (this["BackupMode"])); }
			set { this["BackupMode"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public long SelectedInvoiceId {
			get { return ((long) (this["SelectedInvoiceId"])); }
			set { this["SelectedInvoiceId"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point ShellLocation {
			get { return ((global::System.Drawing.Point) (this["ShellLocation"])); }
			set { this["ShellLocation"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Size ShellSize {
			get { return ((global::System.Drawing.Size) (this["ShellSize"])); }
			set { this["ShellSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Normal")]
		public global::System.Windows.Forms.FormWindowState ShellWindowState {
			get { return ((global::System.Windows.Forms.FormWindowState) (this["ShellWindowState"])); }
			set { this["ShellWindowState"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool UseMapiClientForEmails {
			get { return ((bool) (this["UseMapiClientForEmails"])); }
			set { this["UseMapiClientForEmails"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Size PrintPreviewSize {
			get {
				return ((global::System.Drawing.Size) (this["PrintPreviewSize"]));
			}
			set {
				this["PrintPreviewSize"] = value;
			}
		}
	}
}
