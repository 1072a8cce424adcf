/*
 * Document whose lines can be cleared, appended and enumerated as items.
 */
using System.Collections.Generic;

namespace Alrato.Ff.App.Api
{
    public interface IItemsDocument : IDocument
    {
        void ClearItems();

        IItem AppendItem();

        ICollection<IItem> Items { get; }
    }
}
