/*
 * Coordinates the customers screen: a search list, a details panel, optional turnover, journal,
 * account and defaults sub-views, and a create-customer panel. Activating a customer in the list
 * stores it and pushes it to every sub-view that exists; sub-views created later get it through
 * OnSubViewCreated. A newly created customer is selected in the list and the create panel is
 * hidden. The tool keys either delete the selected customer after confirmation or export the
 * list's customers to an Excel sheet, with one header row and one row per customer.
 */
using System;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Infragistics.Excel;

namespace Alrato.Ff.App.Logic.Customers {
	public class CustomersController : ControlControllerBase {
		/// <summary>
		/// The customer activated last, or null when none is activated; null also makes the view
		/// read-only.
		/// </summary>
		private Customer selectedObject;

        public ICustomersView View
        {
            get { return (ICustomersView) base.View; }
        }

        public CustomersController(ICustomersView view) : base(view)
		{
			// Handlers are attached in the constructor, so the search list and the create panel
			// must already exist when the controller is built.
			View.SearchList.CustomerActivate += OnCustomerActivate;
			View.CreateCustomer.Cancel += CreateCustomer_OnCancel;
			View.CreateCustomer.CustomerCreated += Customer_OnCustomerCreated;
		}

		private void OnCustomerActivate(Customer customer) {
		    selectedObject = customer;
			// Editing is allowed only while a customer is selected.
			View.IsEditable = null != selectedObject;

			// The details panel is assumed to exist; the other four sub-views are optional and are
			// checked for null.
			View.CustomerDetails.SelectedObject = selectedObject;
			if (null != View.Turnover)
				View.Turnover.Customer = selectedObject;
			if (null != View.Journal)
				View.Journal.Customer = selectedObject;
			if (null != View.Account)
				View.Account.Customer = selectedObject;
			if (null != View.CustomerDefaults)
				View.CustomerDefaults.Customer = selectedObject;
		}

		private void Customer_OnCustomerCreated(Customer customer) {
			// The new customer is selected in the list first, and then the create panel closes.
			View.SearchList.SelectCustomer(customer);
			View.HideCreateCustomer();
		}

		private void CreateCustomer_OnCancel(object sender, EventArgs e) {
			View.HideCreateCustomer();
		}

		public void OnToolClick(string key) {
            switch (key) {
            	case "Delete":
					// Nothing happens when no customer is selected or the user answers No. After
					// removal the selection is cleared in every view through OnCustomerActivate,
					// unless the customer list has already selected another customer.
					if (null != selectedObject && ObjectController.ConfirmRemoveObject(selectedObject, View)) {
						selectedObject.Remove();
						if (null != selectedObject && selectedObject.State == DataObjects.NET.DataObjectState.Removed)
							OnCustomerActivate(null);
					}
					break;
            	case "ExportToExcel":
		 			ExportToExcel();
		 			break;
            }
		}

		public void OnSubViewCreated() {
			// Replays the current selection, including null, so a sub-view created after
			// activation shows the same customer as the others.
			OnCustomerActivate(selectedObject);
		}

        public void ExportToExcel()
        {
            ExportToExcel(sheet =>
                              {
                                  int rowIndex = 0;
                                  int colIndex = 0;
                                  // Widths are in 1/256ths of a character: the default of 5120 is
                                  // 20 characters, and columns 0 to 2 are 3328, 2560 and 6400, or
                                  // 13, 10 and 25 characters.
                                  sheet.DefaultColumnWidth = 1024*5;
                                  sheet.Columns[0].Width = 1024*3 + 256;
                                  sheet.Columns[1].Width = 1024*2 + 512;
                                  sheet.Columns[2].Width = 1024*6 + 256;

                                  // The header row has 21 columns: number, salutation and name at
                                  // 0 to 2, billing address at 3 to 9, delivery address at 10 to
                                  // 16, then phones, emails, VAT number and contact person at 17
                                  // to 20.
                                  var row = sheet.Rows[rowIndex];
                                  row.Cells[colIndex++].Value = Resources.ExportCustomersNumber;
                                  row.Cells[colIndex++].Value = Resources.ExportCustomersSalutation;
                                  row.Cells[colIndex++].Value = Resources.ExportCustomersName;

                                  AddAddressHeaders(Resources.ExportCustomersBillingAdrPrefix, row, ref colIndex);
                                  AddAddressHeaders(Resources.ExportCustomersDeliveryAdrPrefix, row, ref colIndex);

                                  row.Cells[colIndex++].Value = Resources.ExportCustomersPhoneNumbers;
                                  row.Cells[colIndex++].Value = Resources.ExportCustomersEmails;
                                  row.Cells[colIndex++].Value = Resources.ExportCustomersVatNumber;
                                  row.Cells[colIndex++].Value = Resources.ExportCustomersContactPerson;

                                  // Only row 0, the header, is bold.
                                  sheet.Rows[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                                  

                                  // Data rows start at row 1 and follow the order of the search
                                  // list's CustomerList.
                                  foreach (Customer c in View.SearchList.CustomerList)
                                  {
                                      rowIndex++;
                                      colIndex = 0;
                                      row = sheet.Rows[rowIndex];
                                      row.Cells[colIndex++].Value = c.NumberFormatted;
                                      row.Cells[colIndex++].Value = c.Salutation;
                                      row.Cells[colIndex++].Value = c.Name;

                                      WriteAddress(row, c.BillingAddress, ref colIndex);
                                      WriteAddress(row, c.DeliveryAddress, ref colIndex);

                                      // All phone numbers share one cell, as do all email
                                      // addresses, separated by a comma and a space.
                                      row.Cells[colIndex++].Value = Alrato.Data.Utils.JoinObject(c.PhoneNumbers, ", ", string.Empty);
                                      row.Cells[colIndex++].Value = Alrato.Data.Utils.JoinObject(c.EmailAddresses, ", ", string.Empty);
                                      row.Cells[colIndex++].Value = c.VatNumber;
                                      row.Cells[colIndex++].Value = c.ContactPerson;

                                  }
                              });
        }

        private static void AddAddressHeaders(string addressName, WorksheetRow row, ref int col)
        {
            // Each header is the prefix and the field name joined by a dot, giving seven columns
            // in the same order that WriteAddress writes them.
            row.Cells[col++].Value = addressName + '.' + Resources.ExportCustomersAdr1;
            row.Cells[col++].Value = addressName + '.' + Resources.ExportCustomersAdr2;
            row.Cells[col++].Value = addressName + '.' + Resources.ExportCustomersAdr3;
            row.Cells[col++].Value = addressName + '.' + Resources.ExportCustomersAdrPostalCode;
            row.Cells[col++].Value = addressName + '.' + Resources.ExportCustomersAdrCity;
            row.Cells[col++].Value = addressName + '.' + Resources.ExportCustomersAdrCountry;
            row.Cells[col++].Value = addressName + '.' + Resources.ExportCustomersAdrVatZone;
        }

        private static void WriteAddress(WorksheetRow sheetRow, Address address, ref int col)
        {
            if (null == address)
            {
                // A missing address skips the same seven columns, so the later fields stay under
                // their headers.
                col += 7;
                return;
            }
            sheetRow.Cells[col++].Value = address.Address1;
            sheetRow.Cells[col++].Value = address.Address2;
            sheetRow.Cells[col++].Value = address.Address3;
            sheetRow.Cells[col++].Value = address.PostalCode;
            sheetRow.Cells[col++].Value = address.City;
            sheetRow.Cells[col++].Value = address.Country;
            // A missing VAT zone leaves the cell empty.
            sheetRow.Cells[col++].Value = (null != address.VatZone) ? address.VatZone.Name : null;
        }
	}
}
