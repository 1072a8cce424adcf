/*
 * Two registration step views. One selects or adds a company profile and raises an event when that
 * choice changes; the other selects or adds a user account.
 */
namespace Alrato.Ff.App.Logic.Registration
{
	using System;
	using Alrato.Ff.App.Logic.Shared;

	public interface IRegisterCompanyProfileSelectCompanyProfileView : IControlView
	{
		AvailableCompanyProfilesController List { get; }
		bool AddNewCompanyProfile { get; }
		event EventHandler AddNewCompanyProfileChanged;
	}

	public interface IRegisterCompanyProfileSelectAccountView : IControlView
	{
		UserAccountsController List { get; }
		bool AddNewAccount { get; }
	}
}
