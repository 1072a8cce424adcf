using System;
using System.IO;
using Alrato.Data;
using DataObjects.NET;

namespace Alrato.Tests.Data
{
	/// <summary>
	/// A persistent type to search in the Alrato.Data tests.
	/// </summary>
	public abstract class DataItem : DataObject
	{
		public abstract string Name { get; set; }

		public abstract int Number { get; set; }

		protected virtual void OnCreate(string name, int number)
		{
			Name = name;
			Number = number;
			base.OnCreate();
		}
	}

	/// <summary>
	/// A domain on a new Firebird database file in a temp folder, with the query, navigator, security
	/// and event parts of Alrato.Data registered; the folder is deleted on Dispose.
	/// </summary>
	public sealed class DataDomain : IDisposable
	{
		readonly string folder;

		public DataDomain()
		{
			folder = Path.Combine(Path.GetTempPath(), "alrato-data-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Domain = new Domain("firebird://SYSDBA:masterkey@/" + Path.Combine(folder, "test.fdb"), null);
			Domain.RegisterType(typeof(DataItem));
			Initialize.RegisterQuery(Domain);
			Initialize.RegisterQueryNavigator(Domain);
			Initialize.RegisterSecurity(Domain);
			Initialize.RegisterEventService(Domain);
			Domain.Build(DomainUpdateMode.None);
		}

		public Domain Domain { get; private set; }

		/// <summary>
		/// Stores items named a, b, c, ... numbered 1, 2, 3, ... in one transaction.
		/// </summary>
		public void AddItems(Session session, int count)
		{
			session.ExecTransactionally(delegate {
				for (int i = 1; i <= count; i++)
					session.CreateObject<DataItem>(((char)('a' + i - 1)).ToString(), i);
			});
		}

		public void Dispose()
		{
			try { Directory.Delete(folder, true); }
			catch (IOException) { }
		}
	}
}
