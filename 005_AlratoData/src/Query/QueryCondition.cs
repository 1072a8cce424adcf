/*
 * Base for one filter condition in a query tree. A condition holds an operator, a reverse flag, a
 * key and visibility flags, and it links to an owner that keeps it in its Conditions list. Changes
 * to Operator or Reverse are reported through OnQueryChanged, which climbs the owner chain.
 * Derived classes supply FieldName and Value and usually override OQLString and OQLParameters.
 * Conditions that cannot render OQL fall back to Validates, which rechecks one object by running
 * the owning query with an ID filter.
 */
using System;
using System.Linq;
using DataObjects.NET;
using DataObjects.NET.Serialization;
using Alrato.Data.Services;
using Alrato.Data.Query;
using System.ComponentModel;
using System.Collections.Generic;
using T = System.Type;

namespace Alrato.Data.Query
{
  [Serializable]
  public abstract class QueryCondition : IQueryCondition
  {
    private Operator _operator;
    private IQueryConditionOwner owner;
    private bool reverse;
    
    protected QueryCondition(Operator o)
    {
      this._operator = o;
    }

    /// <summary>
    /// The Operator and Reverse setters raise change notices here, but no owner is set yet, so
    /// nothing is forwarded. Value is assigned through the derived override before the derived
    /// constructor body has run.
    /// </summary>
    protected QueryCondition(IQueryCondition template)
    {
      if (template == null) throw new ArgumentNullException("template");
      this.Operator = template.Operator;
      this.Value = template.Value;
      this.Reverse = template.Reverse;
      this.Hidden = template.Hidden;
      this.Disabled = template.Disabled;
      if (template is QueryCondition) this.Key = ((QueryCondition)template).Key;
      // Key is copied from either condition type; any other IQueryCondition template leaves it
      // null.
      if (template is Alrato.Data.Entities.QueryCondition) this.Key = ((Alrato.Data.Entities.QueryCondition)template).Key;
    }

    public abstract string FieldName { get; }
    public abstract object Value { get; set; }

    #region IQueryCondition Members

    public long ID
    {
      // Masks off the sign bit so the ID is never negative; for example, a hash of -5 becomes
      // 2147483643. Hash codes are not unique, so two conditions may share an ID.
      get { return this.GetHashCode() & int.MaxValue; }
    }

    public virtual bool Hidden { get; set; }
    public virtual bool Disabled { get; set; }
    public string Key { get; set; }

    public virtual Operator Operator
    {
      get { return _operator; }
      set
      {
        _operator = value;
        OnQueryChanged(this, new QueryChangedArgs(this, "Operator"));
      }
    }

    public virtual List<QueryParameter> OQLParameters
    {
      // Returns a new empty list on each call; conditions with parameters override this.
      get { return new List<QueryParameter>(); }
    }
    /// <summary>
    /// Provides an OQL-like string containing the condition.
    /// Although it can be used as-is (if filling OQL.AddWhere method, doing the parameters manually)
    /// , it's best used within a query.
    /// </summary>
    public virtual string OQLString
    {
      get { return ""; }
    }

    private bool isSettingOwner;
    public IQueryConditionOwner Owner
    {
      get
      {
        return owner;
      }
      set
      {
        // The flag stops re-entry if the owner list's Add or Remove sets Owner back on this
        // condition during the swap. The old owner is left before the new one is joined, so the
        // condition ends up in at most one of the two lists.
        if (owner == value || isSettingOwner) return;
        isSettingOwner = true;
        try
        {
          if (owner != null && owner.Conditions.Contains(this))
            owner.Conditions.Remove(this);

          owner = value;
          if (owner != null && !owner.Conditions.Contains(this))
            owner.Conditions.Add(this);
        }
        finally
        {
          isSettingOwner = false;
        }
      }
    }

    public IQuery Query
    {
      get
      {
        object current = Owner;
        // Climbs through owners that are conditions until it reaches an IQuery. Returns null if
        // there is no owner or the chain ends at an owner that is not a query.
        while (!(current is IQuery) && current is IQueryCondition)
          current = ((IQueryCondition)current).Owner;
        return current as IQuery;
      }
    }

    public virtual bool Reverse
    {
      get { return reverse; }
      set
      {
        reverse = value;
        OnQueryChanged(this, new QueryChangedArgs(this, "Reverse"));
      }
    }

    /// <summary>
    /// Provides information whether this condition supports the generation of
    /// OQL string.
    /// </summary>
    public virtual bool SupportsOQL
    {
      get { return true; }
    }

    public virtual bool NeedsValidation
    {
      // A condition that cannot be expressed in OQL has to be checked object by object with
      // Validates.
      get { return !SupportsOQL; }
    }

    public virtual List<Operator> SupportedOperators
    {
      get { return new List<Operator>(); }
    }

    public virtual void Initialize(QueryResult qr) { }
    public virtual bool Validates(DataObject o)
    {
      // Reruns the owning query limited to this object's ID and this condition, and returns true
      // when exactly one row comes back. The condition must be attached to a query that has a
      // session, otherwise Query is null and this throws.
      return Query.Session.GetService<QueryService>().ExecuteSearch(Query, "ID = " + o.ID, this).Count == 1;
    }
    #endregion

    #region IQueryConditionOwner Members

    public virtual void OnQueryChanged(object sender, QueryChangedArgs args)
    {
      // Without an owner the notice stops here.
      if (owner != null)
        owner.OnQueryChanged(sender, args);
    }
    #endregion
  }



}
