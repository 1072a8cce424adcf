/*
 * Holds raw OQL text that is used as is as the condition, with the operator fixed to Custom. OQL
 * and Value share one backing field, and no parameters are produced. Empty text becomes "1 = 1",
 * which matches every row, so an empty condition filters nothing.
 */
using System.Collections.Generic;
using DataObjects.NET;

namespace Alrato.Data.Query
{
  public class QueryOQLCondition : QueryCondition, IQueryOQLCondition
  {
    public QueryOQLCondition(IQueryOQLCondition template) : base(template)
    {
      oql = template.OQL;
    }

    public QueryOQLCondition(string oql) : base(Operator.Custom)
    {
      this.oql = oql;
    }

    string oql;
    public string OQL
    {
      get
      {
        return oql;
      }
      set
      {
        // Goes through Value so that changing the text also raises QueryChanged.
        Value = value;
      }
    }

    public override object Value
    {
      get { return oql; }
      set
      {
        // A non-string value throws InvalidCastException, and null is stored as is.
        oql = (string)value;
        OnQueryChanged(this, new QueryChangedArgs(this, "Value"));
      }
    }

    public override bool SupportsOQL
    {
      get { return true; }
    }

    public override string FieldName { get { return "OQL"; } }

    public override List<Operator> SupportedOperators
    {
      get
      {
        List<Operator> res = new List<Operator>();
        res.Add(Operator.Custom);
        return res;
      }
    }

    public override string OQLString
    {
      get
      {
        if (!string.IsNullOrEmpty(oql))
          return oql;
        return "1 = 1";
      }
    }

    public override List<QueryParameter> OQLParameters
    {
      get
      {
        List<QueryParameter> res = new List<QueryParameter>();
        return res;
      }
    }

    public override string ToString()
    {
      return "OQL: " + OQL;
    }

  }
}
