/*
 * Tree of plugin actions: each Action owns an ActionCatalog of child actions, and each catalog
 * creates, indexes and finds actions by Guid. RegisterNew makes the catalog's owner the new
 * action's parent. TryGet looks at the catalog's own entries and, when deep is set, searches each
 * child's catalog in turn. Run only calls RunHandler and does nothing when none is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DataObjects.NET;
using Alrato;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
  public class Action : IAction
  {
    public Action(IAction parent, Guid id)
    {
      Parent = parent;
      Id = id;
      // Each action gets its own child catalog, owned by this action.
      Children = new ActionCatalog(this);
    }

    public Guid Id { get; private set; }
    public IAction Parent { get; private set; }

    public Image Icon { get; set; }
    public string Caption { get; set; }
    public ApplicationContext SupportedContext { get; set; }
    public ActionType ActionType { get; set; }
    public ActionRunHandler RunHandler { get; set; }

    public void Run(IActionRunArguments runArguments)
    {
      if (RunHandler != null)
        RunHandler(runArguments);
    }

    public IActionCatalog Children { get; private set; }
  }

  public class ActionCatalog : IActionCatalog
  {
    public ActionCatalog(IAction owner)
    {
      Owner = owner;
    }

    public IAction Owner { get; private set; }

    List<IAction> actions = new List<IAction>();
    Dictionary<Guid, IAction> actionsById = new Dictionary<Guid, IAction>();

    public IAction RegisterNew(Guid id)
    {
      // The new action's parent is the catalog owner, which is null for a root catalog built with
      // a null owner.
      var action = new Action(Owner, id);
      actions.Add(action);
      // A duplicate id replaces the dictionary entry but stays in the list, so All yields both
      // actions while TryGet returns the newer one.
      actionsById[action.Id] = action;
      return action;
    }

    public IEnumerable<IAction> All
    {
      get
      {
        // Yields in registration order without handing out the inner list.
        foreach (var action in actions)
          yield return action;
      }
    }

    public bool TryGet(Guid id, out IAction action, bool deep)
    {
      // The direct entries are checked first; with deep set, the search then goes depth-first
      // through the children in registration order and the first match wins. On failure it returns
      // false and action is null.
      if (actionsById.TryGetValue(id, out action))
        return true;
      if (deep)
      {
        foreach (var child in actions)
          if (child.Children.TryGet(id, out action, true))
            return true;
      }
      return false;
    }
  }
}
