/*
 * Adapts DataConnectionBase to SQL Server, from explicit server, database and credential values or
 * from attributes on the root element of an XML file. Both constructors call SetConnectionStrings,
 * which fills a URL-style location that Build passes to CreateDomain and an ADO.NET connection
 * string that the version methods use. The schema version is kept in an UpgradeInfo table.
 * EnsureDatabaseIsPrepared creates that table on first use, GetDatabaseVersion reads its newest
 * row, and UpdateDatabaseVersion appends a row for CurrentVersion. Creating and deleting databases
 * throw NotSupportedException, and backup does nothing.
 */
using System;
using System.Data.SqlClient;
using System.Xml;
using Alrato.Ff.Core;
using System.Transactions;

namespace Alrato.Ff.Sql
{
	public class SqlDataConnection : DataConnectionBase
	{
		public const string FILE_EXTENSION = ".ffsen";

		public SqlDataConnection(string server, string database, string user, string password, UpdateStatusHandler statusHandler)
			: base(statusHandler)
		{
			SetConnectionStrings(user, password, server, database);
		}

		public SqlDataConnection(string sqlConfigFilePath, UpdateStatusHandler statusHandler)
			: base(statusHandler)
		{
			if (sqlConfigFilePath == null) { throw new ArgumentNullException("sqlConfigFilePath"); }

			var doc = new XmlDocument();
			doc.Load(sqlConfigFilePath);
			// GetAttribute returns an empty string for a missing attribute, so a file without a
			// user attribute selects integrated security in SetConnectionStrings.
			string user = doc.DocumentElement.GetAttribute("user");
			string password = doc.DocumentElement.GetAttribute("password");
			string server = doc.DocumentElement.GetAttribute("server");
			string database = doc.DocumentElement.GetAttribute("database");

			SetConnectionStrings(user, password, server, database);
		}

		private void SetConnectionStrings(string user, string password, string server, string database)
		{
			if (string.IsNullOrEmpty(user))
			{
				ConnectionUrl = string.Format("mssql://{0}/{1}", server, database);
				ConnectionString = string.Format("Data Source={0};Initial Catalog={1};Integrated Security=SSPI", server, database);
			}
			else
			{
				ConnectionUrl = string.Format("mssql://{0}:{1}@{2}/{3}", user, password, server, database);
				ConnectionString = string.Format("Data Source={0};Initial Catalog={1};User Id={2};Password={3};", server, database, user, password);
			}
		}

		public override void Build()
		{
			CreateDomain(ConnectionUrl, false);
		}

		private string ConnectionUrl { get; set; }
		protected override string DatabaseLocation { get { return ConnectionUrl; } }
		public string ConnectionString { get; private set; }

		protected override void DeleteCreatedDatabase()
		{
			throw new NotSupportedException();
		}

		public override Version GetDatabaseVersion()
		{
			Version foundVersion = new Version(0, 0, 0, 0);
			var connection = new SqlConnection(ConnectionString);
			// This creates UpgradeInfo if it is absent, so the SELECT below finds the table on a
			// new database; the call opens its own connection.
			EnsureDatabaseIsPrepared();
			connection.Open();

			SqlTransaction transaction = connection.BeginTransaction();
			try
			{
				SqlCommand command = connection.CreateCommand();
				command.Transaction = transaction;
				// Sorting by Date descending puts the most recently recorded version first, and
				// only that row is read.
				command.CommandText = "SELECT * FROM [UpgradeInfo] ORDER BY [Date] DESC";
				using (var reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						// The int casts match the int NOT NULL columns that
						// EnsureDatabaseIsPrepared creates.
						foundVersion = new Version((int)reader["Major"], (int)reader["Minor"], (int)reader["Build"], (int)reader["Revision"]);
					}
				}
				transaction.Commit();
			}
			catch
			{
				transaction.Rollback();
				throw;
			}
			finally
			{
				connection.Close();
			}
			return foundVersion;
		}

		protected override void UpdateDatabaseVersion()
		{
			var connection = new SqlConnection(ConnectionString);
			connection.Open();

			SqlTransaction transaction = connection.BeginTransaction();
			try
			{
				Version version = CurrentVersion;
				SqlCommand command = connection.CreateCommand();
				command.Transaction = transaction;
				command.CommandText = @"INSERT INTO ""UpgradeInfo"" (""Date"", ""Major"", ""Minor"", ""Build"", ""Revision"") VALUES(@date, @major, @minor, @build, @revision)";
				// GetDatabaseVersion orders by this local timestamp, so each insert becomes the
				// version it reports next.
				command.Parameters.AddWithValue("@date", DateTime.Now);
				command.Parameters.AddWithValue("@major", version.Major);
				command.Parameters.AddWithValue("@minor", version.Minor);
				command.Parameters.AddWithValue("@build", version.Build);
				command.Parameters.AddWithValue("@revision", version.Revision);
				command.ExecuteNonQuery();

				transaction.Commit();
			}
			catch
			{
				transaction.Rollback();
				throw;
			}
			finally
			{
				connection.Close();
			}
		}

		protected override void BackupDatabase()
		{
			// do nothing
		}

		protected override void EnsureDatabaseIsPrepared()
		{
			var connection = new SqlConnection(ConnectionString);
			connection.Open();
			SqlCommand command = connection.CreateCommand();
			command.CommandText = "SELECT OBJECT_ID('UpgradeInfo','U')";
			// OBJECT_ID yields NULL when no user table named UpgradeInfo exists, and ExecuteScalar
			// returns that NULL as DBNull.Value.
			if (command.ExecuteScalar() == DBNull.Value)
			{
				// This runs before the transaction is begun, because SQL Server does not allow
				// ALTER DATABASE inside a user transaction.
				command.CommandText = "ALTER DATABASE [" + connection.Database + "] SET ALLOW_SNAPSHOT_ISOLATION ON";
				command.ExecuteNonQuery();

				var transaction = connection.BeginTransaction();
				try
				{
					command = connection.CreateCommand();
					command.Transaction = transaction;
					command.CommandText = "CREATE TABLE [UpgradeInfo] ([Date] datetime NOT NULL, [Major] int NOT NULL, [Minor] int NOT NULL, [Build] int NOT NULL, [Revision] int NOT NULL)";
					command.ExecuteNonQuery();
					transaction.Commit();
				}
				catch (Exception)
				{
					transaction.Rollback();
					throw;
				}
			}
			connection.Close();
		}

		public override string GetContainingSql(string unquotedSearchText)
		{
			// This builds a substring match, so "abc" becomes like followed by the quoted form of
			// %abc%; quoting is left to Domain.Utils.QuoteString.
			return "like " + Domain.Utils.QuoteString("%" + unquotedSearchText + "%");
		}

		protected override void CreateDatabase()
		{
			throw new NotSupportedException();
		}

		protected override bool DatabaseExists()
		{
			// Existence is judged only by whether a connection opens, so any failure to connect,
			// not only a missing database, yields false.
			try
			{
				var connection = new SqlConnection(ConnectionString);
				connection.Open();
				connection.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
