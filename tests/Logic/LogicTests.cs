using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.PluginModel;
using Alrato.Ff.App.UI;
using Alrato.Ff.Core.Entities;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Logic
{
	/// <summary>
	/// The logic of App.Logic (006) that runs without a window: the plug-in bridge, the
	/// licence check of CompanyProfileLogic and the command-line switches of the boot strapper.
	/// </summary>
	public class LogicTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// A plug-in as a plug-in assembly writes one: registers an action when it is initialized.
		/// </summary>
		class ActionPlugin : IPlugin
		{
			public static readonly Guid ActionId = Guid.NewGuid();
			public IApplication Application;

			public void Initialize(IApplication application, Action<string> reportState)
			{
				Application = application;
				application.Actions.RegisterNew(ActionId).Caption = "Test action";
			}

			public void OnInitialized(Action<string> reportState)
			{
			}
		}

		/// <summary>
		/// The boot strapper with its shell made (not shown) on the database, the profile active.
		/// </summary>
		static BootStrapper BootOn(FfDatabase db, CompanyProfile profile)
		{
			ProgramContext.Use(db);
			var bootStrapper = new BootStrapper(new string[0], new[] { typeof(ShellForm).Assembly });
			var shell = bootStrapper.CreateView<IShellView>();
			typeof(BootStrapper).GetField("shell", Private).SetValue(bootStrapper, shell);
			shell.Controller.Context.CompanyProfile = profile;
			return bootStrapper;
		}

		[Fact]
		public void PluginBridgeRegistersActionsAndGuiAreasAndHandsOutRepositories()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Bridge Ltd");
				db.StoreLicense(profile);
				Invoice invoice = null;
				db.Session.ExecTransactionally(delegate {
					db.Session.CreateObject<Invoice>(profile);
					invoice = db.Session.CreateObject<Invoice>(profile);
				});
				BootStrapper bootStrapper = BootOn(db, profile);
				try {
					var plugin = new ActionPlugin();
					bootStrapper.PluginBridge.RegisterPlugin(plugin, delegate { });
					IApplication app = plugin.Application;

					Assert.Same(plugin, app.Plugins.All.Single());
					IAction action;
					Assert.True(app.Actions.TryGet(ActionPlugin.ActionId, out action, false));
					Assert.Equal("Test action", action.Caption);
					IGuiArea documents = app.GuiAreas[WellknownGuiAreas.Documents];
					Assert.Equal(WellknownGuiAreas.Documents, documents.Name);
					Assert.Equal(WellknownGuiAreas.DocumentsAreas.Invoice, documents.Areas[WellknownGuiAreas.DocumentsAreas.Invoice].Name);
					Assert.Equal(6, app.GuiAreas.Count);

					IInvoice read = app.Invoices[invoice.Number];
					Assert.NotNull(read);
					Assert.Equal(invoice.Number, read.Number);
					Assert.Equal(2, app.Invoices.Count());
				}
				finally {
					((Form) bootStrapper.Shell).Dispose();
				}
			}
		}

		/// <summary>
		/// Runs the licence check; counts the windows it opens (the "licence expired" question and any
		/// error of the online update), closing each as Cancel.
		/// </summary>
		static int WindowsOfLicenseCheck(CompanyProfileLogic logic, CompanyProfile profile)
		{
			int windows = 0;
			var timer = new Timer { Interval = 200 };
			timer.Tick += delegate {
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList()) {
					windows++;
					form.Close();
				}
			};
			timer.Start();
			try { logic.EnsureCompanyProfileHasLicense(profile); }
			finally { timer.Stop(); timer.Dispose(); }
			return windows;
		}

		[Fact]
		public void CompanyProfileLogicFindsTheLicenseOfTheProfileOnly()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile licensed = db.CreateCompanyProfile("Licensed Ltd");
				db.StoreLicense(licensed);
				CompanyProfile unlicensed = db.CreateCompanyProfile("New Ltd");
				BootStrapper bootStrapper = BootOn(db, licensed);
				try {
					var logic = new CompanyProfileLogic(bootStrapper.Shell.Controller);
					Assert.Equal(0, WindowsOfLicenseCheck(logic, licensed));
					Assert.NotEqual(0, WindowsOfLicenseCheck(logic, unlicensed));
					Assert.Null(unlicensed.CurrentLicense);
				}
				finally {
					((Form) bootStrapper.Shell).Dispose();
				}
			}
		}

		[Fact]
		public void HandleCommandArgumentsIgnoresASwitchWithoutItsValue()
		{
			var bootStrapper = new BootStrapper(new[] { "-backup" }, new Assembly[0]);
			MethodInfo handle = typeof(BootStrapper).GetMethod("HandleCommandArguments", Private);
			Assert.False((bool) handle.Invoke(bootStrapper, null));
			Assert.Empty(Application.OpenForms.Cast<Form>().Where(f => f.Visible));
		}
	}
}
