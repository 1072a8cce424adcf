/*
 * Extends the document controller for documents with item lists. The items grid is loaded before
 * the base chain whenever an object loads. It also handles the "AppendItemsToDocument" key with a
 * selection dialog filtered to Draft items documents of the same customer, then passes every key
 * on to the base.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Alrato.Data;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.App.Logic.Documents
{
	public abstract class ItemsDocumentController : DocumentController
	{
		protected ItemsDocumentController(IDocumentView view) : base(view)
		{
		}

		public IItemsDocumentView View
		{
			get { return (IItemsDocumentView) base.View; }
		}

		public new ItemsDocument SelectedDocument
		{
			get { return (ItemsDocument) base.SelectedObject; }
			set { base.SelectedObject = value; }
		}

		protected override void OnLoadObject(DataObjects.NET.DataObject obj)
		{
			var document = (ItemsDocument) obj;
			View.Items.LoadDocument(document);
			base.OnLoadObject(obj);
		}

		public override void OnToolClick(string key)
		{
			string tempKey = key;
			switch (tempKey)
			{
				case "AppendItemsToDocument":
					if (SelectedDocument.Customer == null)
					{
						// Appending requires a customer because the selection dialog filters by
						// it.
						throw new CustomerIsNotSetException();
					}

					ISelectDocumentView view;
					IControlFormView window =
						ShellController.BootStrapper.CreateViewInWindow(out view);

					view.Controller.SetTypeFilter<ItemsDocument>();
					view.Controller.SetStatusFilter(DocumentStatus.Draft);
					view.Controller.SetCustomerFilter(SelectedDocument.Customer);
					view.Controller.DocumentSelected +=
						delegate(object sender, EventArgs<Document> e)
						{
							if (e.Data != null)
							{
								// Calls AppendItemsToDocument on the current document with the
								// chosen one, then opens the chosen document.
								SelectedDocument.AppendItemsToDocument((ItemsDocument) e.Data);
								ShellController.OpenVoucher(e.Data);
							}
						};

					view.Controller.DocumentsLoaded +=
						delegate(object sender, EventArgs<List<Document>> e)
						{
							// Removes the current document from the offered list. The i-- keeps
							// the loop from skipping the element that shifts into the freed index.
							// If nothing remains, the dialog is closed and the user is informed.
							for (var i = 0; i < e.Data.Count; i++)
							{
								if (e.Data[i] == SelectedDocument)
								{
									e.Data.RemoveAt(i--);
								}
							}

							if (e.Data.Count == 0)
							{
								window.Close();
								MessageBox.Show(View, Resources.AppendItems_NoDocumentsAvailable,
									Resources.AppendItems_NoDocumentsAvailableHeader, MessageBoxButtons.OK,
									MessageBoxIcon.Information);
							}
						};
					window.ShowDialog(View);

					break;
			}

			base.OnToolClick(key);
		}


	}
}
