/*
 * Edits the cost and price figures of one sales item through a calculator view. Reload derives
 * cost, sales price and markup values from the item's unit cost, unit price and quantity and
 * pushes them to the view. Each On...Changed handler works the other way, turning the edited view
 * field back into the item's unit cost, unit price or quantity. OnLoadObject passes Reload and the
 * reload flag to ReloadIfVisible, and OnVisibleChanged runs a pending reload once the view is
 * shown.
 */
using System;
using Alrato.Data;
using Alrato.Data.Services;
using DisposingHelper=Alrato.Ff.App.Logic.DisposingHelper;
using Alrato.Ff.Core.Entities;
using Infragistics.Win.FormattedLinkLabel;

namespace Alrato.Ff.App.Logic.Documents
{
    public class SalesItemCalculationController : ObjectController 
    {
        private bool reload;
     
        public SalesItemCalculationController(ISalesItemCalculationView view) : base (view) { }

        public ISalesItemCalculationView View
        {
            get { return (ISalesItemCalculationView) base.View; }
        }

        public new SalesItem SelectedObject
        {
            get { return (SalesItem) base.SelectedObject; }
            set { base.SelectedObject = value; }
        }        

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);            
            EventService.AfterChanges += EventService_OnAfterChanges;
            Disposer.Register(delegate { EventService.AfterChanges -= EventService_OnAfterChanges; });         
        }   

        public void LoadSalesItem(SalesItem item)
        {
            SelectedObject=item;
        }

        protected override void OnLoadObject(DataObjects.NET.DataObject obj)
        {
            base.OnLoadObject(obj);
            ReloadIfVisible(Reload,ref reload);
        }
        
        private void Reload()
        {
            var item=SelectedObject;
            if(item==null)
            {
                return;
            }                                       
            View.UnitCost = item.UnitCostDefault;
            View.UnitSalesPrice = item.UnitPriceDefault;
            // Both quantity fields show the same value; either one can be edited, see
            // OnQuantityChanged and OnQuantity2Changed.
            View.Quantity2 = View.Quantity =item.Quantity;
            // Cost stays null when the item has no unit cost, which also nulls the markup amount
            // and percent below.
            View.Cost = item.UnitCost == null ? null : (View.UnitCost * item.Quantity);
            View.SalesPrice = View.UnitSalesPrice * item.Quantity;
            View.UnitMarkupAmount = View.UnitCost.GetValueOrDefault() == 0 ? null : View.UnitSalesPrice - View.UnitCost;
            View.MarkupAmount = View.Cost.GetValueOrDefault() == 0 ? null : View.SalesPrice - View.Cost; 
            // Cost 50 and markup amount 10 give 10 / 50 * 100 = 20 percent; null when cost is null
            // or zero.
            View.MarkupPercent = View.Cost.GetValueOrDefault() == 0 ? null : View.MarkupAmount / View.Cost * 100;
            Exception error;
            View.Caption = ParsedFormattedTextValue.Parse(item.Description, (ParsedFormattedTextValue.ValueType)3, out error).GetText(true);
            // Fields are read-only while the owning voucher is locked.
            View.SetEnabled(!((Voucher)SelectedObject.Document).IsLocked);
            var currency=((SalesDocument) item.Document).Currency;            
            View.SetCurrencyFormat(currency.FormatString, currency.EditMask,currency.EditMaskDetailed);
        }

        public override void OnVisibleChanged(EventArgs e)
        {
            if (View.Visible)
            {
                if (reload)
                {
                    Reload();                    
                }
                reload = false; 
            }
            base.OnVisibleChanged(e);
        }

        public void OnCostChanged()
        {
            if (DropUpdate()) { return;}
            // Total cost is spread over the quantity: a cost of 30 for quantity 4 gives a unit
            // cost of 7.5.
            SelectedObject.UnitCostDefault = View.Cost / SelectedObject.Quantity;
        }

        /// <summary>
        /// Guards the handlers that divide by quantity, and skips all writes while an object is
        /// loading or none is selected.
        /// </summary>
        private bool DropUpdate()
        {
            return SelectedObject == null || SelectedObject.Quantity == 0 || IsLoadingObject;
        }

        public void OnMarkupPercentChanged()
        {
            if (DropUpdate() || View.MarkupPercent == null || View.Cost == null) { return; }
            // Turns total cost and percent into a unit price: cost 40 at 25 percent is 40 * 1.25 =
            // 50, over quantity 2 gives 25.
            SelectedObject.UnitPriceDefault = View.Cost.Value * ((View.MarkupPercent.Value / 100 + 1)) / SelectedObject.Quantity;
        }
        public void OnMarkupAmountChanged()
        {
            if (DropUpdate() || View.MarkupAmount == null || View.Cost == null) { return; }
            // Cost 40 plus markup 10 over quantity 2 gives a unit price of 25.
            SelectedObject.UnitPriceDefault = (View.Cost.Value + View.MarkupAmount.Value) / SelectedObject.Quantity;
        }
        public void OnSalesPriceChanged()
        {
            if (DropUpdate() || View.SalesPrice == null) { return; }
            SelectedObject.UnitPriceDefault = View.SalesPrice.Value / SelectedObject.Quantity;
        }

        public override Type ObjectType
        {
            get { return typeof (SalesItem); }
        }

        public void OnUnitSalesPriceChanged()
        {            
            if(DropUpdate() || View.UnitSalesPrice==null) { return;}
            SelectedObject.UnitPriceDefault = View.UnitSalesPrice.Value;
        }

        public void OnUnitMarkupAmountChanged()
        {
            if (DropUpdate() || View.UnitMarkupAmount == null || View.UnitCost == null) { return; }
            SelectedObject.UnitPriceDefault = View.UnitCost.Value + View.UnitMarkupAmount.Value;
        }

        public void OnUnitCostChanged()
        {
            if (DropUpdate()) { return;}
            SelectedObject.UnitCostDefault = View.UnitCost;
        }

        public void OnQuantityChanged()
        {
            // Quantity handlers do not use DropUpdate, so a zero quantity can be stored; an empty
            // field stores 0.
            if(SelectedObject==null || IsLoadingObject) { return; }
            SelectedObject.Quantity = View.Quantity.GetValueOrDefault();
        }

        public void OnQuantity2Changed()
        {
            if (SelectedObject == null || IsLoadingObject) { return; }
            SelectedObject.Quantity = View.Quantity2.GetValueOrDefault();
        }
    }
}
