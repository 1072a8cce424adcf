/*
 * Shows cost totals for one sales document. Reload sums unit cost and unit price times quantity
 * over the items and pushes cost, sales price, markup amount, markup percent, caption and currency
 * format into the view. OnLoadObject passes Reload and the reload flag to ReloadIfVisible, and
 * OnVisibleChanged runs a pending reload once the view shows. Item IDs cached by Reload let
 * changes to any item count as changes to the selected document.
 */
using System;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;
using DisposingHelper=Alrato.Ff.App.Logic.DisposingHelper;

namespace Alrato.Ff.App.Logic.Documents
{
    public class DocumentCostSummaryController : ObjectController
    {
        private bool reload;
        /// <summary>
        /// IDs of the document's items as of the last Reload; empty until then, so only the
        /// document's own ID matches before the first reload.
        /// </summary>
        private long[] itemIds=new long[0];

        public DocumentCostSummaryController(IDocumentCostSummaryView view) : base(view) {}

        public IDocumentCostSummaryView View
        {
            get { return (IDocumentCostSummaryView)base.View; }
        }

        public override Type ObjectType
        {
            get { return typeof (SalesDocument); }
        }

        public new SalesDocument SelectedObject
        {
            get { return (SalesDocument) base.SelectedObject; }
            set {  base.SelectedObject = value; }
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);            
            EventService.AfterChanges += EventService_OnAfterChanges;
            Disposer.Register(delegate { EventService.AfterChanges -= EventService_OnAfterChanges; });         
        }   

        protected override bool ChangeEventAppliesToObject(ChangeEventArgs args)
        {
            return SelectedObject != null  && (args.DataObjectID==SelectedObject.ID ||  Array.IndexOf(itemIds,args.DataObjectID)>=0);
        }

        public void LoadSalesDocument(SalesDocument document)
        {
            SelectedObject=document;            
        }

        protected override void OnLoadObject(DataObjects.NET.DataObject obj)
        {
            base.OnLoadObject(obj);
            ReloadIfVisible(Reload,ref reload);
        }

        private void Reload()
        {
            var document=SelectedObject;
            if(document==null)
            {
                return;
            }                      

            // Refreshed on each reload so items added or removed since the last one are matched by
            // ChangeEventAppliesToObject.
            itemIds = document.Items.GetIDs();

            decimal cost = 0;
            decimal salesCost = 0;
            int count = 0;
            foreach (SalesItem item in document.Items)
            {             
                // Items without a unit cost are left out of both totals and of the count, so the
                // caption can read, for example, 3 of 5 items.
                if (item.UnitCost!=null)
                {
                    cost += item.UnitCostDefault.Value * item.Quantity;                    
                    salesCost += item.UnitPriceDefault * item.Quantity;
                    count++;
                }                
            }

            View.Caption=string.Format(Resources.DocumentCostSummaryCaption, count, document.Items.Count);
            View.Cost = cost;
            View.MarkupAmount = salesCost - cost;
            // Null when there is no cost, avoiding division by zero; cost 80 and sales 100 give 20
            // / 80 * 100 = 25.
            View.MarkupPercent = cost == 0 ? (decimal?)null : (salesCost - cost) / cost*100;
            View.SalesPrice = salesCost;
            View.SetCurrencyFormat(document.Currency.FormatString,document.Currency.EditMask);
        }

        public override void OnVisibleChanged(EventArgs e)
        {
            if (View.Visible)
            {
                if (reload)
                {
                    Reload();                    
                }
                // Cleared on every show, so a later hide and show does not reload again without a
                // new change.
                reload = false; 
            }
            base.OnVisibleChanged(e);
        }
    }
}
