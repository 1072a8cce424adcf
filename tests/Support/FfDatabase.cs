using System;
using System.Data;
using System.IO;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Firebird;
using DataObjects.NET;
using Xunit;

// The program builds one domain at a time (Alrato.Data's registrations, DataConnectionBase.IsUpgrading
// and the proxy assembly folder are shared by the process), so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alrato.Tests.Support
{
	/// <summary>
	/// A new .ffen database in a temp folder, opened as the program does at startup (Reports
	/// initializer, FirebirdDataConnection.Build, log-in as Administrator with snapshot isolation);
	/// the folder is deleted on Dispose.
	/// </summary>
	public sealed class FfDatabase : IDisposable
	{
		static bool reportsInitialized;

		readonly string folder;

		public FfDatabase()
		{
			lock (typeof(FfDatabase))
				if (!reportsInitialized) {
					Alrato.Ff.Reports.Initializer.Run();
					reportsInitialized = true;
				}
			folder = Path.Combine(Path.GetTempPath(), "alrato-ff-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			DatabasePath = Path.Combine(folder, "Test" + FirebirdDataConnection.FILE_EXTENSION);
			Open();
		}

		public string DatabasePath { get; private set; }

		public FirebirdDataConnection Connection { get; private set; }

		public Session Session { get; private set; }

		/// <summary>
		/// Builds the connection on the file (creating it when missing) and logs in.
		/// </summary>
		public void Open()
		{
			Connection = new Licensing.TestDataConnection(DatabasePath);
			Connection.Build();
			Session = Connection.Domain.CreateSession("Administrator", "password");
			Session.DefaultIsolationLevel = IsolationLevel.Snapshot;
		}

		public void Close()
		{
			Session.Dispose();
			Session = null;
		}

		public T Service<T>() where T : class
		{
			return Session.GetService<T>();
		}

		/// <summary>
		/// A company profile for the United Kingdom, as the company wizard makes one.
		/// </summary>
		public CompanyProfile CreateCompanyProfile(string name)
		{
			CompanyProfile profile = null;
			Session.ExecTransactionally(delegate {
				profile = Service<CreationService>().CompanyProfile(Service<LocalizationService>().UnitedKingdom, 1, name);
			});
			return profile;
		}

		/// <summary>
		/// Stores the test's own licence of the profile, valid from yesterday for a year.
		/// </summary>
		public void StoreLicense(CompanyProfile profile)
		{
			Session.ExecTransactionally(delegate {
				Session.CreateObject<Licensing.TestLicense>(profile, DateTime.Today.AddDays(-1), DateTime.Today.AddYears(1),
					false, false, Guid.NewGuid().ToString(), string.Empty);
			});
		}

		public void Dispose()
		{
			if (Session != null)
				Close();
			try { Directory.Delete(folder, true); }
			catch (IOException) { }
		}
	}
}
