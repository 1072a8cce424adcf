using DataObjects.NET;
using Alrato.Data;
using Alrato.Data.Entities;
using Alrato.Data.Services;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared {
	/// <summary>
	/// Controller for the <see cref="AddressSelectorControl"/>.
	/// </summary>
	public class AddressChooserController : ControlControllerBase {
		#region Private/Internal fields

		private UseAddressHandler useAddress;
		private Address address;
		private DataObjectCollection<Address> collection;

		#endregion Private/Internal fields

		#region Public/Protected Methods

		/// <summary>
		/// Creates a new instance of <see cref="AddressChooserController"/>
		/// </summary>
		/// <param name="view">The view used for the <see cref="AddressChooserController"/>.</param>
		public AddressChooserController(IAddressChooserView view) : base(view) { }

		#endregion Public/Protected Methods

		#region Public Properties

		/// <summary>
		/// Gets the view used by this controller.
		/// </summary>
		new public IAddressChooserView View {
			get { return (IAddressChooserView) base.View; }
		}

		/// <summary>
		/// Shows the edit panel.
		/// </summary>
		public void ShowEdit() {
			View.ShowEdit(address);
		}
		#endregion Public Properties

		#region Private/Internal Methods

		/// <see cref="ControlControllerBase.OnLoadCompanyProfile"/>
		protected override void OnLoadCompanyProfile(CompanyProfile companyProfile) {
			base.OnLoadCompanyProfile(companyProfile);
			View.LoadVatZones(companyProfile.Country);
		}

		/// <summary>
		/// Loads the specified address collection.
		/// </summary>
		/// <param name="addresses">The address list to load.</param>
		/// <param name="selected">The currently selected address.</param>
		/// <param name="useAddressHandler">A callback to call when an address is used.</param>
		public void Load(DataObjectCollection<Address> addresses, Address selected, UseAddressHandler useAddressHandler) {
			collection = addresses;
			useAddress = useAddressHandler;
			address = selected;
			// A null collection makes the chooser read-only; innerUseAddress then ignores every
			// change.
			View.ReadOnly = addresses == null;
			// The list gets a query result over the collection's IDs, not the collection itself.
			View.SetAddressList(addresses == null ? null : Context.Session.CreateQueryResult(addresses.GetIDs()));
			View.LoadAddress(selected);
			if(selected != null) View.LoadFromAddress(selected);
			else View.ClearEditor();
		}

		/// <summary>
		/// Creates a new address.
		/// </summary>
		/// <param name="address1">Address part 1.</param>
		/// <param name="address2">Address part 2.</param>
		/// <param name="address3">Address part 3.</param>
		/// <param name="postalCode">Postal code.</param>
		/// <param name="city">City.</param>
		/// <param name="country">Country.</param>
		/// <param name="vatZone">Vat zone.</param>
		public void CreateNew(string address1, string address2, string address3, string postalCode, string city, string country,
			VatZone vatZone) {
			innerUseAddress(true, address1, address2, address3, postalCode, city, country, vatZone);
		}

		/// <summary>
		/// Changes the address currently being used.
		/// </summary>
		/// <param name="address1">Address part 1.</param>
		/// <param name="address2">Address part 2.</param>
		/// <param name="address3">Address part 3.</param>
		/// <param name="postalCode">Postal code.</param>
		/// <param name="city">City.</param>
		/// <param name="country">Country.</param>
		/// <param name="vatZone">Vat zone.</param>
		public void ChangeTo(string address1, string address2, string address3, string postalCode, string city, string country,
			VatZone vatZone) {
			innerUseAddress(false, address1, address2, address3, postalCode, city, country, vatZone);
		}

		private void innerUseAddress(bool createNew, string address1, string address2, string address3, string postalCode,
			string city, string country, VatZone vatZone) {
			if(collection == null) return;
			// Changing needs a current address to edit, while creating does not.
			if(address == null && !createNew) return;
			ExecTransactionally(() => {
				// An existing address equal in all seven fields is reused, so no duplicate is
				// created or edited.
				foreach(Address adr in collection) {
					if(adr.Address1 == address1 && adr.Address2 == address2 && adr.Address3 == address3 && adr.PostalCode == postalCode && adr.City == city && adr.Country == country && adr.VatZone == vatZone) {
						Use(adr);
						return;
					}
				}

				Address newAdr;
				if(createNew) newAdr = Create.Address(collection, address1, address2, address3, city, postalCode, country, vatZone);
				else {
					// Editing writes to the original object, so every holder of that address sees
					// the new values.
					newAdr = (Address) address.GetOriginal();
					newAdr.Address1 = address1;
					newAdr.Address2 = address2;
					newAdr.Address3 = address3;
					newAdr.PostalCode = postalCode;
					newAdr.City = city;
					newAdr.Country = country;
					newAdr.VatZone = vatZone;
				}
				Use(newAdr);
			});
		}

		/// <summary>
		/// Use the specified address.
		/// </summary>
		/// <param name="adr">The address to use.</param>
		public void Use(Address adr) {
			address = adr;
			View.LoadAddress(adr);
			if(useAddress != null) useAddress(adr);
			View.HideEdit();
		}
		#endregion Private/Internal Methods

		#region Delegates

		/// <summary>
		/// Callback used when the address should change.
		/// </summary>
		public delegate void UseAddressHandler(Address address);
		#endregion Delegates
	}
}
