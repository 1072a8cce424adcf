using System.Reflection;
using Alrato.Ff.App.Logic;

namespace Alrato.Tests.Support
{
	/// <summary>
	/// Points the program's DataContext, and the session of the WinForms editors, at a test
	/// database, as DataContext.LogIn does after opening one. DataContext keeps its connection for
	/// the whole process, so its fields are set here for each test's database.
	/// </summary>
	public static class ProgramContext
	{
		public static void Use(FfDatabase db)
		{
			const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
			typeof(DataContext).GetProperty("DataConnection", flags).SetValue(null, db.Connection, null);
			typeof(DataContext).GetField("session", flags).SetValue(null, db.Session);
			typeof(DataContext).GetField("databasePath", flags).SetValue(null, db.DatabasePath);
			typeof(DataContext).GetField("userName", flags).SetValue(null, "Administrator");
			typeof(DataContext).GetField("password", flags).SetValue(null, "password");
			Alrato.WinForms.Settings.Session = db.Session;
		}
	}
}
