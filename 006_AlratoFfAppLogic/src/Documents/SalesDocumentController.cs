/*
 * Extends the items-document controller for sales documents. After loading, it links the sales
 * items grid to the sales calculation view. Each time an object loads, the summary and
 * cost-summary views are filled before the items and document layers.
 */
using System;

using Alrato.Data;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
	public abstract class SalesDocumentController : ItemsDocumentController
	{
		protected SalesDocumentController(IDocumentView view) : base(view)
		{
		}

		public new ISalesDocumentView View
		{
			get { return (ISalesDocumentView) base.View; }
		}

		public new SalesDocument SelectedDocument
		{
			get { return (SalesDocument) base.SelectedDocument; }
			set { base.SelectedDocument = value; }
		}


		public override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			((SalesItemsController) View.Items).SetSalesItemCalculationController(View.SalesItemsCalculation);
		}


		protected override void OnLoadObject(DataObjects.NET.DataObject obj)
		{
			// The sub-views take the document through SelectedDocument, which already points at
			// the object being loaded.
			LoadSubViews();
			base.OnLoadObject(obj);
		}

		private void LoadSubViews()
		{
			SalesDocument document = SelectedDocument;
			View.Summary.LoadDocument(document);
			View.DocumentCostSummaryController.LoadSalesDocument(document);
		}
	}
}
