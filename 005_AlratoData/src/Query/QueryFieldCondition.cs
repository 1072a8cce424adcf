/*
 * Compares one field of the query's object type with a value through an operator. The instance
 * members forward to static helpers that take IQueryFieldCondition, so other implementations can
 * reuse OQL generation, parameter building, in-memory validation and display text. Field names
 * become Field metadata through the owning Query's ObjectType, and the Value setter converts
 * values to that field's CLR type.
 */
using System;
using System.Collections.Generic;
using Alrato.Data.Services;
using DataObjects.NET;
using Alrato.Data.Entities;
using DataObjects.NET.ObjectModel;

namespace Alrato.Data.Query
{
  public class QueryFieldCondition : QueryCondition, IQueryFieldCondition
  {
    public QueryFieldCondition(IQueryFieldCondition template) : base(template)
    {
      Field = template.Field;
    }

    public QueryFieldCondition(string field, Operator o) : base(o)
    {
      this.field = field;
    }

    /// <summary>
    /// Assigns the backing field directly, skipping the type conversion and change event of the
    /// Value setter.
    /// </summary>
    public QueryFieldCondition(string field, Operator o, object value) : this(field, o)
    {
      this.value = value;
    }

    string field;
    public string Field
    {
      get
      {
        return field;
      }
      set
      {
        field = value;
        OnQueryChanged(this, new QueryChangedArgs(this, "Value"));
      }
    }

    public override string FieldName
    {
      get
      {
        // Without an owning query or type, the raw field name is shown. Otherwise Settings
        // supplies the alias for that property.
        if (Query == null || Query.ObjectType == null)
          return field;
        else
          return Settings.GetPropertyAlias(Query.ObjectType.SourceType, field);
      }
    }
    
    public virtual Field FieldObject
    {
      get
      {
        // Looked up by name in the owning query's object type; an empty or null Field gives null.
        if (!string.IsNullOrEmpty(Field))
          return Query.ObjectType.Fields[Field];
        return null;
      }
    }

    object value;
    public override object Value
    {
      get
      {
        return value;
      }
      set
      {
        // Converts the value to the field's source type when metadata is available, so later
        // comparisons and parameters see the field's own type.
        if (FieldObject != null)
          this.value = TypedData.ConvertValue(value, FieldObject.SourceType);
        else
          this.value = value;
        OnQueryChanged(this, new QueryChangedArgs(this, "Value"));
      }
    }

    public override bool SupportsOQL
    {
      get { return GetSupportsOQL(this); }
    }

    public override string OQLString
    {
      get { return GetOQLString(this); }
    }

    public override List<QueryParameter> OQLParameters
    {
      get { return GetOQLParameters(this); }
    }

    public override bool Validates(DataObject o)
    {
      return Validates(this, o);
    }

    public override string ToString()
    {
      return ToString(this);
    }

    #region Statics
    /// <summary>
    /// OQL is supported unless the field's data type is Object and not an enum, or the operator is
    /// RegExp.
    /// </summary>
    public static bool GetSupportsOQL(IQueryFieldCondition c)
    {
      bool res = true;
      res &= (TypedData.GetDataType(c.FieldObject) != TypedDataType.Object || c.FieldObject.SourceType.IsEnum);
      res &= c.Operator != Operator.RegExp;
      return res;
    }

    public static List<Operator> GetValidOperators(Field f)
    {
      return QueryService.GetValidOperators(TypedData.GetDataType(f));
    }

    public static string GetOQLString(IQueryFieldCondition c)
    {
      string field;
      if (c.FieldObject.DbName.ToLower() == "parent")
        field = "{$query_object.Parent}";
      else
        field = "{$query_object." + c.FieldObject.DbName + "}";
      if (c.Value == null && c.FieldObject.Nullable && (c.Operator == Operator.NotEqual || c.Operator == Operator.Equal))
        return field + " IS " + (c.Operator == Operator.NotEqual ? "NOT " : "") + "NULL";
      return field + " " + QueryService.GetOQLOperator(c.Operator) + " @val" + c.ID;
    }
    public static List<QueryParameter> GetOQLParameters(IQueryFieldCondition c)
    {
      List<QueryParameter> res = new List<QueryParameter>();
      // Contains wraps the value in wildcards, so "abc" becomes "%abc%". A DataObject value on a
      // DataObject-typed field is passed as its ID, and any other value is passed as is.
      if (c.Operator == Operator.Contains)
        res.Add(new QueryParameter("@val" + c.ID, "%" + c.Value + "%"));
      else if (TypedData.GetDataType(c.FieldObject) == TypedDataType.DataObject && c.Value is DataObject)
        res.Add(new QueryParameter("@val" + c.ID, (c.Value == null) ? 0 : ((DataObject)c.Value).ID));
      else
        res.Add(new QueryParameter("@val" + c.ID, c.Value));
      return res;
    }

    public static bool Validates(IQueryFieldCondition c, DataObject o)
    {
      // Reads the live property value by reflection and compares it with the condition value. XOR
      // with Reverse inverts the outcome.
      return QueryService.ValidateValues(c.FieldObject.PropertyInfo.GetValue(o, null), c.Value, c.Operator) ^ c.Reverse;
    }

    public static string ToString(IQueryFieldCondition c)
    {
      // A null value prints "<null>" and an enum value prints its alias, giving text such as "Name
      // <operator alias> <null>".
      return string.Format("{0} {1} {2}", c.FieldName, Settings.GetEnumAlias(c.Operator),
        c.Value == null ? "<null>" : (c.Value is Enum ? Settings.GetEnumAlias((Enum)c.Value) : c.Value.ToString()));
    }
    #endregion

  }
}
