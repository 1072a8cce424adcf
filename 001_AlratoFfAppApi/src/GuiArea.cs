/*
 * Models a tree of named GUI areas with switchable visibility; each area's collection of sub-areas
 * is indexed by name or by position.
 */
using System.Collections.Generic;

namespace Alrato.Ff.App.Api
{
    public interface IGuiArea
    {
        IGuiAreaCollection Areas { get; }

        bool IsVisible { get; set; }

        string Name { get; }
    }

    public interface IGuiAreaCollection : IEnumerable<IGuiArea>
    {
        IGuiArea this[string name] { get; }

        IGuiArea this[int index] { get; }

        int Count { get; }
    }
}
