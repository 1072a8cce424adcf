/*
 * Name and address view contract: five read-write strings for company, two address lines, postal
 * code and city, plus SetEditing, which takes a bool.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    public interface INameAndAddressView : IControlView
    {
        string Company { get; set; }
        string Address1 { get; set; }
        string Address2 { get; set; }
        string PostalCode { get; set; }
        string City { get; set; }

        void SetEditing(bool isEditing);
    }
}
