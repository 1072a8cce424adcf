/*
 * Unit list contract: load a collection of Unit entities and read or set DeleteEnabled.
 */
using Alrato.Ff.Core.Entities;
using Alrato.Data.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IUnitListView : IControlView
    {
		void LoadUnitList(DataObjectCollection<Unit> collection);

        bool DeleteEnabled { get; set; }
    }
}
