/*
 * Two tests check that edits made in the WinForms grid and text editor reach the stored customers
 * of a new database. The editors' shared Settings.Session is set to the database session before
 * each window is shown and cleared afterwards. Each test reads the expected names back through
 * StoredNames, which opens the database again so that the values come from what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Alrato.WinForms;
using Alrato.WinForms.Data;
using Alrato.WinForms.Editors;
using Xunit;

namespace Alrato.Tests.WinForms
{
	/// <summary>
	/// 013's grid, data source and editors over the stand-in controls, on customers of a new
	/// database (run under Xvfb).
	/// </summary>
	public class WinFormsJobTests
	{
		/// <summary>
		/// An edit view as the program makes one: a text editor bound to the customer's name, filled when
		/// the object is set and written back by Save.
		/// </summary>
		class CustomerNameControl : WinfraUserControl
		{
			public readonly WinfraTextEditor NameEditor = new WinfraTextEditor();

			public CustomerNameControl()
			{
				Controls.Add(NameEditor);
				// Binds the editor to the customer's Name property. Fill copies the name into the
				// editor, and Save writes it back.
				bm.SetBindingExpression(NameEditor, "Name");
			}

			protected override void OnEditingObjectChanged()
			{
				base.OnEditingObjectChanged();
				// Fill runs only for a non-null object, so clearing the object leaves the editor
				// as it is.
				if (EditingObject != null)
					bm.Fill(this, EditingObject);
			}

			public override void OnSave(Control singleControl)
			{
				bm.Save(this);
			}
		}

		/// <summary>
		/// The customers are created in one transaction. The dictionary is keyed by ID, and Add
		/// would throw on a repeated ID.
		/// </summary>
		static Dictionary<long, string> CreateCustomers(FfDatabase db, params string[] names)
		{
			CompanyProfile profile = db.CreateCompanyProfile("WinForms Ltd");
			var customers = new Dictionary<long, string>();
			db.Session.ExecTransactionally(delegate {
				foreach (string name in names)
					customers.Add(db.Service<CreationService>().Customer(profile, name).ID, name);
			});
			return customers;
		}

		/// <summary>The names of the customers as stored, read after the database is opened again.</summary>
		static Dictionary<long, string> StoredNames(FfDatabase db)
		{
			// Closing and opening again gives a new session, so the names come from the database
			// and not from the old session's objects.
			db.Close();
			db.Open();
			var names = new Dictionary<long, string>();
			db.Session.ExecTransactionally(delegate {
				foreach (Customer c in db.Session.CreateQuery("Select Customer").Execute())
					names.Add(c.ID, c.Name);
			});
			return names;
		}

		[Fact]
		public void GridShowsOneRowPerObjectAndCellEditsReachTheObject()
		{
			using (var db = new FfDatabase())
			using (var ds = new WinfraDataSource())
			using (var form = new Form())
			{
				Dictionary<long, string> customers = CreateCustomers(db, "Alpha", "Beta", "Gamma");
				Alrato.WinForms.Settings.Session = db.Session;
				ds.WinfraBand.ObjectType = typeof(Customer);
				ds.WinfraBand.Fields.Add("ID");
				ds.WinfraBand.Fields.Add("Name");
				ds.WinfraBand.Fields.Add("Number");
				ds.Rebuild();
				// Number > 0 selects the customers that have a number.
				ds.SelectCommand = "Select Customer Where {{Number}} > 0 {0}";
				var grid = new WinfraGrid { Dock = DockStyle.Fill };
				form.Controls.Add(grid);
				grid.DataSource = ds;
				form.Show();
				Application.DoEvents();

				var shown = new Dictionary<long, string>();
				// Add throws if two rows share an ID, so the comparison also proves there is one
				// row per customer.
				foreach (var row in grid.Rows)
					shown.Add((long)row.Cells["ID"].Value, (string)row.Cells["Name"].Value);
				Assert.Equal(customers.OrderBy(c => c.Key), shown.OrderBy(c => c.Key));

				// type a new name into the second row's cell and leave the row
				long id = (long)grid.Rows[1].Cells["ID"].Value;
				grid.Focus();
				grid.CurrentCell = grid[grid.Columns["Name"].Index, 1];
				grid.BeginEdit(true);
				grid.EditingControl.Text = "Beta Renamed";
				grid.EndEdit();
				// Moving to the third row leaves the edited row, which commits the cell value to
				// the object.
				grid.CurrentCell = grid[grid.Columns["Name"].Index, 2];
				Application.DoEvents();
				form.Close();
				// Cleared so that later tests do not use this test's session.
				Alrato.WinForms.Settings.Session = null;

				customers[id] = "Beta Renamed";
				Assert.Equal(customers.OrderBy(c => c.Key), StoredNames(db).OrderBy(c => c.Key));
			}
		}

		[Fact]
		public void TextEditorWritesTheTypedTextBackOnSave()
		{
			using (var db = new FfDatabase())
			using (var form = new Form())
			{
				long id = CreateCustomers(db, "Delta").Keys.Single();
				Alrato.WinForms.Settings.Session = db.Session;
				var view = new CustomerNameControl();
				Exception saveError = null;
				view.SaveError += (s, e) => saveError = e.Exception;
				form.Controls.Add(view);
				form.Show();
				// Setting the object runs OnEditingObjectChanged, which fills the editor with the
				// stored name.
				db.Session.ExecTransactionally(delegate { view.EditingObject = db.Session[id]; });
				Application.DoEvents();
				Assert.Equal("Delta", view.NameEditor.Text);

				view.NameEditor.Focus();
				view.NameEditor.Text = "Delta Trading";
				view.Save();
				form.Close();
				Alrato.WinForms.Settings.Session = null;

				// Any error from Save would arrive through SaveError instead of being thrown, so
				// it is checked here.
				Assert.Null(saveError);
				Assert.Equal("Delta Trading", StoredNames(db)[id]);
			}
		}
	}
}
