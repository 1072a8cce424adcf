using Alrato.Ff.Core.Entities;
using Alrato.Ff.Firebird;

namespace Alrato.Tests.Support.Licensing
{
	/// <summary>
	/// A licence that a test stores by its own call. No key is made here (the program's key check
	/// refuses every key), so this test-only licence counts as valid within its own dates; the
	/// program's check of those dates and of the company's current licence stays as it is.
	/// </summary>
	public abstract class TestLicense : License
	{
		public override void Validate()
		{
			using (CreateSecurityDisabler())
				SetProtectedProperty("IsValid", true);
		}
	}

	/// <summary>
	/// The program's Firebird connection, with the test licence registered in its domain.
	/// </summary>
	public class TestDataConnection : FirebirdDataConnection
	{
		public TestDataConnection(string path)
			: base(path, null, true)
		{
		}

		protected override void OnBeforeBuildDomain()
		{
			base.OnBeforeBuildDomain();
			Domain.RegisterTypes(typeof(TestLicense).Namespace);
		}
	}
}
