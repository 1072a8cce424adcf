/*
 * Price list view contract: it loads one PriceList collection for the list and another for the
 * based-on choice, and has a read-write DeleteEnabled flag.
 */
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IPriceListListView : IControlView
    {
		void LoadPriceListList(DataObjectCollection<PriceList> collection);
		void LoadBasedOnList(DataObjectCollection<PriceList> collection);
        bool DeleteEnabled { get; set; }
    }
}
