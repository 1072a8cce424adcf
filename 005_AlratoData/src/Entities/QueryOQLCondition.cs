/*
 * QueryOQLCondition is a query condition whose filter is a raw OQL string supplied by the caller.
 * Value reads and writes that string, the only supported operator is Custom, and no parameters are
 * produced. In-memory validation accepts every object, while a forced check runs the owning query
 * against the database.
 */
namespace Alrato.Data.Entities
{
  using System.Collections.Generic;
  using DataObjects.NET;
  using DataObjects.NET.Attributes;
  using Alrato.Data.Query;

  public abstract class QueryOQLCondition : QueryCondition, IQueryOQLCondition
  {
    [Nullable(false)]
    public abstract string OQL { get; set; }

    #region Condition

    public override string FieldName {
      get { return "OQL"; }
    }

    public override bool SupportsOQL
    {
      get { return true; }
    }

    /// <summary>
    /// A null value is stored as an empty string, because OQL is not nullable.
    /// </summary>
    public override object Value {
      get { return OQL; }
      set {
        OQL = value == null ? "" : value.ToString();
      }
    }

    /// <summary>
    /// Accepts every object without evaluating the OQL; Validate with forceCheck performs the real
    /// test.
    /// </summary>
    public override bool Validates(DataObject o)
    {
      return true;
    }

    public override List<Operator> SupportedOperators
    {
      get
      {
        var rv = new List<Operator>();
        rv.Add(Operator.Custom);
        return rv;
      }
    }

    /// <summary>
    /// For an object with ID 17, runs the owning query with filter "ID = 17" limited to this
    /// condition and succeeds when it returns exactly one hit; only a persistent Query can do this.
    /// </summary>
    public override bool Validate(DataObject o, bool forceCheck)
    {
      if (forceCheck == false)
        return Validates(o);

      // query with hard check.
      if (Query is Query) {
        return ((Query) Query).Execute("ID = " + o.ID, this).Count == 1;
      }
      else
        throw new System.Exception("Cannot run Validates with force check on a nonpersistent query.");
    }

    /// <summary>
    /// An empty OQL yields the always-true filter "1 = 1".
    /// </summary>
    public override string OQLString
    {
      get
      {
        string returnValue = OQL;

        if (!string.IsNullOrEmpty(returnValue))
          return returnValue;
        else
          return "1 = 1";
      }
    }

    public override List<QueryParameter> OQLParameters
    {
      get { return new List<QueryParameter>(); }
    }

    /// <summary>
    /// Creation without OQL text is refused.
    /// </summary>
    protected override void OnCreate(IQueryConditionOwner owner)
    {
      throw new System.InvalidOperationException("Please provide OQL");
    }

    protected virtual void OnCreate(IQueryConditionOwner owner, string oql)
    {
      OQL = oql;
      base.OnCreate(owner);
    }

    protected virtual void OnCreate(IQueryConditionOwner owner, IQueryOQLCondition template)
    {
      if (template == null)
        throw new System.ArgumentNullException("template");
      OQL = template.OQL;
      base.OnCreate(owner, template);
    }

    #region ToString

    public override string ToString()
    {
      return "OQL: " + OQL;
    }

    #endregion

    /// <summary>
    /// Only writes to OQL raise QueryChanged, before the base handler stores the value.
    /// </summary>
    protected override void OnSetProperty(string name, Culture culture, object value)
    {
      if (name == "OQL")
        OnQueryChanged(this, new QueryChangedArgs(this, name));
      base.OnSetProperty(name, culture, value);
    }
    #endregion
  }
}
