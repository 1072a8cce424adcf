/*
 * Combines conditions under one mode: All, AtLeastOne or OnlyOne. The group is itself a condition,
 * so groups can nest, and its instance members forward to static helpers that accept any
 * IQueryConditionGroup. OQL rendering joins the enabled subconditions that support OQL with "and"
 * or "or". Parameters are gathered with the same filter, so they stay in step with the text.
 * Subconditions that cannot render OQL are left out of the text and handled by Validate, which
 * checks each enabled member against one object in memory; GetNeedsValidation tells the caller
 * when that second pass is needed.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using Alrato.Data.Query;
using DataObjects.NET;

namespace Alrato.Data.Query
{
  public class QueryConditionGroup : QueryCondition, IQueryConditionGroup
  {
    public QueryConditionGroup(IQueryConditionGroup template)
      : base(template)
    {
      // The base constructor has already copied the shared fields; each subcondition of template
      // goes through the factory before it is added here.
      this.conditions = new IQueryConditionList(this);
      this.mode = template.Mode;
      CopyConditionsFrom(template);
    }

    public QueryConditionGroup(QueryConditionGroupMode mode)
      : base(Operator.Custom)
    {
      this.conditions = new IQueryConditionList(this);
      this.mode = mode;
    }

    /// <summary>
    /// Subconditions are added as given, without going through the factory.
    /// </summary>
    public QueryConditionGroup(QueryConditionGroupMode mode, IEnumerable<IQueryCondition> subconditions) :
        this(mode)
    {
      foreach (IQueryCondition c in subconditions)
      {
        conditions.Add(c);
      }
    }

    private QueryConditionGroupMode mode;
    private readonly IQueryConditionList conditions;
    
    public IQueryConditionList Conditions
    {
      get { return conditions; }
    }

    /// <summary>
    /// Filters on Hidden only, so disabled conditions still appear; a new list is built on every
    /// call.
    /// </summary>
    public List<IQueryCondition> VisibleConditions
    {
      get
      {
        List<IQueryCondition> cs = new List<IQueryCondition>();

        foreach (IQueryCondition c in this.Conditions)
          if (!c.Hidden)
            cs.Add(c);

        return cs;
      }
    }

    public QueryConditionGroupMode Mode
    {
      get { return mode; }
      set
      {
        mode = value;
        OnQueryChanged(this, new QueryChangedArgs(this, "Mode"));
      }
    }

    public void CopyConditionsFrom(IQueryConditionOwner template)
    {
      foreach (IQueryCondition c in template.Conditions)
      {
        Conditions.Add(QueryConditionFactory.CreateQueryCondition(c));
      }
    }

    public T AddCondition<T>(params object[] conditionParameters) where T : class, IQueryCondition
    {
      var cond = QueryConditionFactory.CreateQueryCondition<T>(conditionParameters);
      Conditions.Add(cond);
      // Reports the new condition itself as the change, whereas the property setters report a
      // property name.
      OnQueryChanged(this, new QueryChangedArgs(cond));
      return cond;
    }

    public virtual IQueryCondition GetConditionByKey(string key)
    {
      // Each entry is cast to QueryCondition, so a list holding another IQueryCondition
      // implementation throws here. Returns the first match, or null if none matches.
      foreach (QueryCondition cond in Conditions)
      {
        if (cond.Key == key)
          return cond;
      }
      return null;
    }

    public override object Value
    {
      // A group has no value of its own; any assignment, including the one from the copying
      // constructor, is ignored.
      get { return null; }
      set { }
    }

    public override bool SupportsOQL
    {
      get { return GetSupportsOQL(this); }
    }

    public override string FieldName
    {
      get
      {
        return "QueryConditionGroup";
      }
    }

    public override List<Operator> SupportedOperators
    {
      get
      {
        var ops = new List<Operator>();
        ops.Add(Operator.Custom);
        return ops;
      }
    }

    public override bool Validates(DataObject o)
    {
      return Validate(this, o);
    }

    public override string OQLString
    {
      get { return GetOQLString(this); }
    }

    public override List<QueryParameter> OQLParameters
    {
      get { return GetOQLParameters(this); }
    }

    public override string ToString()
    {
      return ToString(this);
    }

    public override bool NeedsValidation
    {
      get { return GetNeedsValidation(this); }
    }

    public static bool GetSupportsOQL(IQueryConditionGroup c)
    {
      // In All mode, members without OQL can be left out of the text, because the query then
      // returns a superset that Validate narrows. Under the or-based modes, dropping a member
      // would lose matches, so every member must support OQL.
      return c.Mode == QueryConditionGroupMode.All || GetSupportsFullOQL(c);
    }

    public static bool GetSupportsFullOQL(IQueryConditionGroup c)
    {
      Boolean supports = true;
      foreach (IQueryCondition cond in c.Conditions)
      {
        // An empty group counts as fully supporting OQL.
        supports &= cond.SupportsOQL;
      }
      return supports;
    }

    public static string GetOQLString(IQueryConditionGroup c)
    {
      var result = new StringBuilder();
      bool first = true;
      foreach (IQueryCondition cond in c.Conditions)
      {
        // Disabled and non-OQL members are skipped, and the joiner goes only before the second and
        // later parts.
        if (!cond.Disabled && cond.SupportsOQL)
        {
          if (first)
            first = false;
          else
            result.Append(c.Mode == QueryConditionGroupMode.All ? " and" : " or");
          // For example, two enabled members in All mode give " (A) and (B)", with a leading
          // space.
          result.Append(" (" + cond.OQLString + ")");
        }
      }
      if (result.Length > 0)
        return result.ToString();
      else
        // since an empty query returns empty result set, "and" and "or" need to work the same
        return "1 = 1";
    }

    public static List<QueryParameter> GetOQLParameters(IQueryConditionGroup c)
    {
      List<QueryParameter> op = new List<QueryParameter>();
      foreach (IQueryCondition cond in c.Conditions)
      {
        // Uses the same filter as GetOQLString, so parameters come in the same member order as the
        // text.
        if (!cond.Disabled && cond.SupportsOQL)
          op.AddRange(cond.OQLParameters);
      }
      return op;
    }

    public static bool GetNeedsValidation(IQueryConditionGroup c)
    {
      if (c.Mode == QueryConditionGroupMode.OnlyOne)
        return true;
      foreach (IQueryCondition cond in c.Conditions)
        if (cond.NeedsValidation)
          return true;
      return false;
    }

    public static bool Validate(IQueryConditionGroup c, DataObject o)
    {
      // All fails at the first false result and passes otherwise, so an empty group passes.
      // AtLeastOne passes at the first true and fails if none is true, including when the group is
      // empty. OnlyOne fails at a second true and passes only if exactly one member was true; for
      // example, results true, false, true fail at the third member.
      bool oneValidated = false;
      foreach (IQueryCondition cond in c.Conditions)
      {
        if (!cond.Disabled)
        {
          bool res = cond.Validates(o);

          if (c.Mode == QueryConditionGroupMode.All && res == false)
            return false;

          if (c.Mode == QueryConditionGroupMode.AtLeastOne)
            if (res)
              return true;

          if (c.Mode == QueryConditionGroupMode.OnlyOne)
            if (res)
            {
              if (oneValidated)
                return false;
              else
                oneValidated = true;
            }
        }
      }
      if (c.Mode == QueryConditionGroupMode.All)
        return true;
      else
        if (c.Mode == QueryConditionGroupMode.AtLeastOne)
        return false;
      else
        if (c.Mode == QueryConditionGroupMode.OnlyOne)
        return oneValidated;
      // Reached only for a mode outside the three handled above.
      return false;
    }

    public static string ToString(IQueryConditionGroup c)
    {
			// Shows the mode's alias from Settings followed by the members in brackets, or "-"
			// inside the brackets when there are no non-null members.
			return Settings.GetEnumAlias(c.Mode) + ": (" + Utils.JoinObject(c.Conditions, ", ", "-")+")";
    }
  }
}
