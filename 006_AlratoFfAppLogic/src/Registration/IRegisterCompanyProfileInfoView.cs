namespace Alrato.Ff.App.Logic.Registration
{
	using Alrato.Ff.Core.Entities;

	/// <summary>
	/// Registration page for the name, address and contacts of a new company profile.
	/// </summary>
	public interface IRegisterCompanyProfileInfoView : IControlView
	{
		string CompanyName { get; }
		string OrganisationNumber { get; }
		string Address1 { get; }
		string Address2 { get; }
		string PostalCode { get; }
		string City { get; }
		Country Country { get; }
		string Telephone { get; }
		string Email { get; }
	}
}
