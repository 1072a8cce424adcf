/*
 * Creates query conditions either by cloning an existing one or from a requested interface type
 * and loose parameters. Both paths first raise the static CreateNew event, so one subscriber
 * affects every query in the process and can supply its own instance through NewCondition. Only
 * when it supplies none is one of the built-in classes used. Unrecognised kinds yield null.
 */
using System;
using System.Collections.Generic;
using DataObjects.NET;

namespace Alrato.Data.Query
{
  public class QueryConditionFactory
  {
    public static event EventHandler<QueryConditionFactoryEventArgs> CreateNew;

    /// <summary>
    /// Checks run in order, field, OQL, then group, so a template implementing several of these
    /// interfaces is cloned by the first that matches.
    /// </summary>
    public static IQueryCondition CreateQueryCondition(IQueryCondition template)
    {
      if (CreateNew != null)
      {
        QueryConditionFactoryEventArgs args = new QueryConditionFactoryEventArgs(template);
        CreateNew(null, args);
        if (args.NewCondition != null)
          return args.NewCondition;
      }
      if (template is IQueryFieldCondition)
        return new QueryFieldCondition((IQueryFieldCondition)template);
      if (template is IQueryOQLCondition)
        return new QueryOQLCondition((IQueryOQLCondition)template);
      if (template is IQueryConditionGroup)
        return new QueryConditionGroup((IQueryConditionGroup)template);
      return null;
    }

    /// <summary>
    /// T is compared exactly with the three interfaces, so requesting a concrete class falls
    /// through to null unless a handler answers. For field conditions the parameter count selects
    /// the constructor: 1 clones, 2 gives field and operator, and 3 adds a value, as in ("Name",
    /// Operator.Equal, "x"). Any other count returns null. Wrong parameter types throw
    /// InvalidCastException.
    /// </summary>
    public static T CreateQueryCondition<T>(params object[] conditionParameters) where T :class, IQueryCondition
    {
      Type type = typeof(T);
      if (CreateNew != null)
      {
        QueryConditionFactoryEventArgs args = new QueryConditionFactoryEventArgs(type, conditionParameters);
        CreateNew(null, args);
        // A handler result that is not a T is ignored, and the built-in path runs instead.
        if (args.NewCondition is T)
          return args.NewCondition as T;
      }
      if (type == typeof(IQueryFieldCondition))
      {
        if(conditionParameters.Length==1)
          return new QueryFieldCondition((IQueryFieldCondition)conditionParameters[0]) as T;
        else if(conditionParameters.Length==2)
          return new QueryFieldCondition((string)conditionParameters[0], (Operator)conditionParameters[1]) as T;
        else if(conditionParameters.Length==3)
          return new QueryFieldCondition((string)conditionParameters[0], (Operator)conditionParameters[1], (object)conditionParameters[2]) as T;
      }
      else if (type == typeof(IQueryOQLCondition))
      {
        // Needs at least one parameter, or indexing throws. A string creates a new condition from
        // that text, and anything else is cast and cloned.
        if (conditionParameters[0] is string)
          return new QueryOQLCondition((string)conditionParameters[0]) as T;
        else
          return new QueryOQLCondition((IQueryOQLCondition)conditionParameters[0]) as T;
      }
      else if (type == typeof(IQueryConditionGroup))
      {
        // A single parameter gives a group with only a mode. Otherwise the second parameter
        // supplies the initial conditions.
        if (conditionParameters.Length == 1)
          return new QueryConditionGroup((QueryConditionGroupMode)conditionParameters[0]) as T;
        else
          return new QueryConditionGroup((QueryConditionGroupMode)conditionParameters[0], (IEnumerable<IQueryCondition>)conditionParameters[1]) as T;
      }
      return null;
    }
  }

  /// <summary>
  /// A clone request fills only Template, and a typed request fills only Type and Parameters, so a
  /// handler can tell the two paths apart by which is null.
  /// </summary>
  public class QueryConditionFactoryEventArgs : EventArgs
  {
    private readonly Type type;
    private readonly object[] parameters;
    private readonly IQueryCondition template;

    public QueryConditionFactoryEventArgs(IQueryCondition template)
    {
      this.template = template;
    }

    public QueryConditionFactoryEventArgs(Type type, object[] parameters)
    {
      this.type = type;
      this.parameters = parameters;
    }

    public IQueryCondition Template
    {
      get
      {
        return template;
      }
    }

    public Type Type
    {
      get
      {
        return type;
      }
    }

    public object[] Parameters
    {
      get
      {
        return parameters;
      }
    }

    public IQueryCondition NewCondition { get; set; }
  }
}
