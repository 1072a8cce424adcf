using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Firebird;
using Alrato.Tests.Support;
using DataObjects.NET;
using Xunit;

namespace Alrato.Tests.CommandLine
{
	/// <summary>
	/// The program's command-line jobs -backup, -restore and -register (BootStrapper.HandleCommandArguments).
	/// </summary>
	public class CommandLineTests
	{
		/// <summary>
		/// Starts the program with the arguments as a process of its own, as its start command does: the
		/// jobs start the gbak.exe beside the program. A job that fails shows its error window, which
		/// stays open: the process is ended after a minute and the test fails.
		/// </summary>
		static void RunProgram(params string[] arguments)
		{
			string program = typeof(Alrato.Ff.App.Program).Assembly.Location;
			var psi = new ProcessStartInfo("mono", string.Join(" ", new[] { program }.Concat(arguments).Select(a => "\"" + a + "\"")));
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true; // gbak's progress, not shown
			using (Process process = Process.Start(psi))
			{
				process.OutputDataReceived += delegate { };
				process.BeginOutputReadLine();
				bool ended = process.WaitForExit(60000);
				if (!ended)
					process.Kill();
				Assert.True(ended, "the program did not end (an error window is open)");
			}
		}

		/// <summary>
		/// Runs job on a thread of its own whose timer closes every window that opens (a message box,
		/// the select-database dialog) as a user would close it; gives job's result.
		/// </summary>
		static T WithWindowsClosed<T>(Func<T> job)
		{
			T result = default(T);
			Exception failure = null;
			var thread = new Thread(delegate()
			{
				var timer = new System.Windows.Forms.Timer { Interval = 200 };
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
						form.Close();
				};
				timer.Start();
				try { result = job(); }
				catch (Exception e) { failure = e; }
				timer.Stop();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "the job did not end");
			if (failure != null)
				throw new Exception("The job failed: " + failure.Message, failure);
			return result;
		}

		/// <summary>
		/// The domain keeps its connection to the file open, and this process's embedded engine then keeps
		/// every other process (gbak) out of the file; closed here, as the program's process has ended
		/// before the job runs. The domain opens it again when it needs it.
		/// </summary>
		static void ReleaseFile(FfDatabase db)
		{
			db.Close();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			object persistence = typeof(Domain).GetField("persistence", flags).GetValue(db.Connection.Domain);
			((IDisposable)persistence.GetType().GetField("connection", flags).GetValue(persistence)).Dispose();
		}

		/// <summary>A step of BootStrapper.Run.</summary>
		static MethodInfo Step(string name)
		{
			return typeof(BootStrapper).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
		}

		/// <summary>
		/// The backups beside the database or in a folder below it: the program's process reads its
		/// own setting BackupDirectory.
		/// </summary>
		static string[] Backups(string databasePath)
		{
			return Directory.GetFiles(Path.GetDirectoryName(databasePath), "*.fbk", SearchOption.AllDirectories);
		}

		[Fact]
		public void BackupIsRestoredAsANewDatabaseWithTheSameCustomers()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Backup Ltd");
				db.Session.ExecTransactionally(delegate {
					db.Service<CreationService>().Customer(profile, "First Customer");
					db.Service<CreationService>().Customer(profile, "Second Customer");
				});
				ReleaseFile(db);

				RunProgram("-backup", db.DatabasePath);
				string backup = Backups(db.DatabasePath).Single();
				RunProgram("-restore", backup);

				string restored = Path.ChangeExtension(backup, FirebirdDataConnection.FILE_EXTENSION);
				var connection = new FirebirdDataConnection(restored, null, false);
				connection.Build();
				Session session = connection.Domain.CreateSession("Administrator", "password");
				var names = new List<string>();
				session.ExecTransactionally(delegate {
					foreach (Customer c in session.CreateQuery("Select Customer").Execute())
						names.Add(c.Name);
				});
				session.Dispose();
				Assert.Equal(new[] { "First Customer", "Second Customer" }, names.OrderBy(n => n));
			}
		}

		[Fact]
		public void BackupKeepsOnlyTheNewestVersions()
		{
			using (var db = new FfDatabase())
			{
				ReleaseFile(db);
				RunProgram("-backup", db.DatabasePath);
				string first = Backups(db.DatabasePath).Single();
				string folder = Path.GetDirectoryName(first);
				int keep = UserSettings.Default.BackupVersionsToKeep;
				// Older backups, a day apart (Mono takes the earlier of a file's write and change
				// times as its creation time).
				var older = new List<string>();
				for (int i = 1; i <= keep; i++)
				{
					string file = Path.Combine(folder, "Test_older" + i + ".fbk");
					File.WriteAllText(file, string.Empty);
					File.SetCreationTime(file, DateTime.Now.AddDays(-i));
					File.SetLastWriteTime(file, DateTime.Now.AddDays(-i));
					older.Add(file);
				}

				Thread.Sleep(1100); // backups are named by the second
				RunProgram("-backup", db.DatabasePath);

				string[] kept = Directory.GetFiles(folder, "*.fbk");
				Assert.Equal(keep, kept.Length);
				Assert.Equal(2, kept.Except(older).Count());
				Assert.Contains(first, kept);
				Assert.DoesNotContain(older[keep - 2], kept);
				Assert.DoesNotContain(older.Last(), kept);
			}
		}

		[Fact]
		public void RegisteredDatabaseIsOpenedByTheNextStart()
		{
			string link = BootStrapper.DatabaseLinkPath;
			string userLink = File.Exists(link) ? File.ReadAllText(link) : null;
			try
			{
				using (var db = new FfDatabase())
				{
					if (File.Exists(link))
						File.Delete(link);
					// The program says in a message box that the file is registered; closed here.
					var register = new BootStrapper(new[] { "-register", db.DatabasePath }, new Assembly[0]);
					Assert.True(WithWindowsClosed(() => (bool)Step("HandleCommandArguments").Invoke(register, null)));

					// A start without a database: the select-database step.
					var start = new BootStrapper(new string[0], new[] { typeof(Alrato.Ff.App.Program).Assembly });
					Assert.True(WithWindowsClosed(() => (bool)Step("ResolveDatabasePath").Invoke(start, null)));
					Assert.Equal(db.DatabasePath, DataContext.DatabasePath);
				}
			}
			finally
			{
				// The user's default database is put back.
				if (userLink != null)
					File.WriteAllText(link, userLink);
				else if (File.Exists(link))
					File.Delete(link);
			}
		}
	}
}
