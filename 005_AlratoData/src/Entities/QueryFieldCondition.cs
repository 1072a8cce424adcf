/*
 * QueryFieldCondition is a query condition that compares one named field of the query's object
 * type with a value by means of an operator. The field is fixed at creation. The value is stored
 * in a TypedData compound property and converted to the field's type. Operator lists, OQL output,
 * validation and display text come from the static helpers in
 * Alrato.Data.Query.QueryFieldCondition.
 */
namespace Alrato.Data.Entities
{
  using System;
  using System.Collections.Generic;
  using DataObjects.NET;
  using DataObjects.NET.Attributes;
  using DataObjects.NET.ObjectModel;
  using Alrato.Data.Query;
  using Type=DataObjects.NET.ObjectModel.Type;

  public abstract class QueryFieldCondition : QueryCondition, IQueryFieldCondition
  {

    #region Properties

    /// <summary>
    /// Gets or sets the field.
    /// </summary>
    [Length(100)]
    public abstract string Field { get; set; }

    /// <summary>
    /// Resolves only when Field is non-empty and the owning query and its ObjectType exist;
    /// otherwise null.
    /// </summary>
    [NotPersistent]
    public virtual Field FieldObject {
      get
      {
        if (String.IsNullOrEmpty(Field) == false && Query != null && Query.ObjectType != null)
          return Query.ObjectType.Fields[Field];
        else
          return null;
      }
    }

    /// <summary>
    /// With a resolved object type, the field's alias from Settings is returned; otherwise the raw
    /// field name is returned.
    /// </summary>
    public override string FieldName {
      get {
        if (Query == null || Query.ObjectType == null)
          return Field;
        else
          return Settings.GetPropertyAlias(Query.ObjectType.SourceType, Field);
      }
    }
    
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    [NotPersistent]
    public override object Value
    {
      // A stored ReferredValue takes priority over the typed value.
      get { return TypedData.GetValue(this, "value", true); }
      // When the field resolves, the value is converted to the field's source type before storage,
      // for example the string "5" for an int field becomes 5.
      set
      {
        if (FieldObject != null) {
          TypedData.SetValue(this, "value", TypedData.ConvertValue(value, FieldObject.SourceType));
        }
        else
          TypedData.SetValue(this, "value", value);
        OnQueryChanged(this, new QueryChangedArgs(this, "Value"));
      }
    }

    /// <summary>
    /// Gets the typed data.
    /// </summary>
    /// <value>The value.</value>
    protected abstract TypedData value { get; }

    #endregion

    #region IQueryCondition Members
    
    /// <summary>
    /// The allowed operators depend on the resolved field, which may be null.
    /// </summary>
    public override List<Operator> SupportedOperators
    {
      get { return Alrato.Data.Query.QueryFieldCondition.GetValidOperators(FieldObject); }
    }

    /// <summary>
    /// Creation without a field and operator is refused.
    /// </summary>
    protected override void OnCreate(IQueryConditionOwner owner)
    {
      throw new InvalidOperationException("Please provide field and operator");
    }

    #endregion

    #region Generate filter

    /// <summary>
    /// Field and Operator are set before the base creation, while IsCreating still permits writing
    /// Field.
    /// </summary>
    protected virtual void OnCreate(IQueryConditionOwner owner, string f, Operator op)
    {
      if (String.IsNullOrEmpty(f))
        throw new ArgumentNullException("f");
      Field = f;
      Operator = op;
      base.OnCreate(owner);
    }

    /// <summary>
    /// Value is set once Field and the owner are assigned, so it is converted to the field's type
    /// and its change notice reaches the owner.
    /// </summary>
    protected virtual void OnCreate(IQueryConditionOwner owner, string f, Operator op, object value)
    {
      OnCreate(owner, f, op);
      Value = value;
    }

    /// <summary>
    /// Here the base creation runs first and Field is copied afterwards.
    /// </summary>
    protected virtual void OnCreate(IQueryConditionOwner owner, IQueryFieldCondition template)
    {
      base.OnCreate(owner, template);
      Field = template.Field;
    }
    
    #endregion

    #region ChangeFilter
    /// <summary>
    /// Field can be written only while the object is being created or removed; any other write
    /// throws.
    /// </summary>
    protected override void OnSetProperty(string name, Culture culture, object value)
    {
      if (IsCreating==false && IsRemoving==false && name == "Field")
        throw new InvalidOperationException(name + " cannot be changed after creation");
      base.OnSetProperty(name, culture, value);
    }
    #endregion

    #region OQL option

    public override bool SupportsOQL
    {
      get { return Alrato.Data.Query.QueryFieldCondition.GetSupportsOQL(this); }
    }

    public override string OQLString
    {
      get { return Alrato.Data.Query.QueryFieldCondition.GetOQLString(this); }
    }

    public override List<QueryParameter> OQLParameters
    {
      get { return Alrato.Data.Query.QueryFieldCondition.GetOQLParameters(this); }
    }

    #endregion

    #region Validates

    public override bool Validates(DataObject o)
    {
      return Alrato.Data.Query.QueryFieldCondition.Validates(this, o);
    }

    #endregion

    #region ToString

    public override string ToString()
    {
      return Alrato.Data.Query.QueryFieldCondition.ToString(this);
    }

    #endregion
  }
}
