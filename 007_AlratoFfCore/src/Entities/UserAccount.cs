/*
 * Extends the standard user with one persisted reference to the company profile currently selected
 * for that user.
 */
#region Using Directives

using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Security;

#endregion

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Summary description for UserAccount.
	/// </summary>
	public abstract class UserAccount : StdUser
	{
        #region Persistent Properties

        public abstract CompanyProfile SelectedCompanyProfile { get; set; }

        #endregion
	}
}
