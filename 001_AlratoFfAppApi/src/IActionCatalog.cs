/*
 * An owning action's catalog of actions, which are registered and looked up by id.
 */
using System;
using System.Collections.Generic;

namespace Alrato.Ff.App.Api
{
    public interface IActionCatalog 
    {
        IAction Owner { get; }

        IAction RegisterNew(Guid id);

        IEnumerable<IAction> All { get; }

        bool TryGet(Guid id, out IAction action, bool deep);
    }
}
