/*
 * Query holds a target object type, an ordering expression and a list of conditions, and raises
 * QueryChanged when the type or order is set or a condition is added through AddCondition.
 * Building OQL text and parameters and checking objects in memory are handed to QueryService,
 * while Execute passes the query to the QueryService of its Session. Cancellation is a handshake:
 * OnBeforeExecute marks a search as running, CancelExecute records a request only while one runs,
 * DoCancelCheck throws SearchCancelledException once a request is recorded, and OnAfterExecute
 * clears both flags. The copy constructors clone every condition through QueryConditionFactory.
 */
using System;
using System.Collections.Generic;
using DataObjects.NET;
using DataObjects.NET.ObjectModel;
using Alrato.Data.Services;
using Alrato.Data.Exceptions;
using Type = DataObjects.NET.ObjectModel.Type;

namespace Alrato.Data.Query
{
  [Serializable]
  public class Query : IQuery, IQueryConditionOwner
  {
    /// <summary>
    /// Derived from GetHashCode, so it is a 32-bit hash widened to long and is not stored with the
    /// query; two queries can share a value.
    /// </summary>
    public long ID
    {
      get { return GetHashCode(); }
    }

    /// <summary>
    /// Each template condition is cloned through the factory, so CreateNew subscribers can
    /// substitute their own types. The clones are appended to any existing conditions, and no
    /// QueryChanged is raised here, unlike AddCondition.
    /// </summary>
    public void CopyConditionsFrom(IQueryConditionOwner template)
    {
      foreach (IQueryCondition c in template.Conditions)
      {
        Conditions.Add(QueryConditionFactory.CreateQueryCondition(c));
      }
    }

    public Type ObjectType
    {
      get
      {
        return objectType;
      }
      set
      {
        objectType = value;
        // Raised on every assignment, even when the new value equals the old one.
        OnQueryChanged(this, new QueryChangedArgs("ObjectType"));
      }
    }

    public string OrderBy
    {
      get
      {
        return orderBy;
      }
      set
      {
        orderBy = value;
        OnQueryChanged(this, new QueryChangedArgs("OrderBy"));
      }
    }

    public TimeSpan CacheTimeout
    {
      get;
      set;
    }

    #region Events

    public event EventHandler<ValidateObjectArgs> ValidateObject;
    public event EventHandler<ValidateObjectArgs> ValidateObjectOnExecuteSearch;
    public void OnValidateObjectOnExecuteSearch(ValidateObjectArgs args)
    {
      if (ValidateObjectOnExecuteSearch != null)
        ValidateObjectOnExecuteSearch(this, args);
    }

    #endregion

    #region Conditions

    /// <summary>
    /// Builds a new list on every call, so adding to or removing from the result leaves Conditions
    /// unchanged.
    /// </summary>
    public List<IQueryCondition> VisibleConditions
    {
      get
      {
        List<IQueryCondition> res = new List<IQueryCondition>();
        foreach (IQueryCondition c in Conditions)
        {
          if (!c.Hidden)
            res.Add(c);
        }
        return res;
      }
    }

    /// <summary>
    /// The factory picks the constructor from the number and types of the parameters, and a
    /// CreateNew handler may supply the instance instead. The new condition is then appended and
    /// reported through QueryChanged.
    /// </summary>
    public T AddCondition<T>(params object[] conditionParameters) where T : class, IQueryCondition
    {
      T condition = QueryConditionFactory.CreateQueryCondition<T>(conditionParameters);
      Conditions.Add(condition);
      OnQueryChanged(this, new QueryChangedArgs(condition));
      return condition;
    }

    /// <summary>
    /// Each entry is cast to QueryCondition while looping, and keys are compared with ordinal
    /// string equality. The first match wins, and null means no match.
    /// </summary>
    public virtual IQueryCondition GetConditionByKey(string key)
    {
      foreach (QueryCondition c in Conditions)
      {
        if(c.Key == key)
          return c;
      }
      return null;
    }

    public string GetOQLString(string filter, IQueryCondition singleCondition)
    {
      return Services.QueryService.GetOQLString(this, filter, singleCondition);
    }

    public string GetOQLString(string filter)
    {
      return Services.QueryService.GetOQLString(this, filter);
    }

    private readonly IQueryConditionList conditions;
    public IQueryConditionList Conditions
    {
      get
      {
        return conditions;
      }
    }

    #endregion

    #region Querying

    /// <summary>
    /// Reaches the service through Session, so Session must be set; the OQL helpers above use
    /// Services.QueryService instead.
    /// </summary>
    public QueryResult Execute()
    {
      return Session.GetService<QueryService>().ExecuteSearch(this);
    }
    /// <summary>
    /// Paging overload: startIndex and count select the window, and approxResultCount is passed to
    /// the service along with the resultCount output.
    /// </summary>
    public QueryResult Execute(int startIndex, int count, bool approxResultCount, out int resultCount)
    {
      return Session.GetService<QueryService>().ExecuteSearch(this, startIndex, count, approxResultCount, out resultCount);
    }
    public List<QueryParameter> GetOQLParameters(IQueryCondition singleCondition)
    {
      return Services.QueryService.GetOQLParameters(this, singleCondition);
    }
    public List<QueryParameter> GetOQLParameters()
    {
      return Services.QueryService.GetOQLParameters(this);
    }
    /// <summary>
    /// With ValidateObject subscribers, the service's verdict is computed first and placed in the
    /// args. Handlers may override IsValid, and the final value is returned. Without subscribers,
    /// the service's verdict is returned directly.
    /// </summary>
    public bool Validates(DataObject o)
    {
      if (ValidateObject != null)
      {
        ValidateObjectArgs args = new ValidateObjectArgs(o, Services.QueryService.Validate(this, o));
        ValidateObject(this, args);
        return args.IsValid;
      }
      return Services.QueryService.Validate(this, o);
    }

    #endregion

    #region Private
    private bool cancelled = false;
    private string cancelMessage = null;
    private bool isSearching = false;

    Type objectType;
    string orderBy;

    /// <summary>
    /// Each public constructor chains here, so Session and the owned condition list exist before
    /// the ObjectType setter raises QueryChanged. No handler can be attached yet at that point.
    /// </summary>
    private Query(Session session)
    {
      this.Session = session;
      conditions = new IQueryConditionList(this);
    }

    #endregion

    public Session Session { get; set; }

    #region Constructors

    public Query(Session session, Type type) : this(session)
    {
      ObjectType = type;
    }

    /// <summary>
    /// Resolves the CLR type to model metadata through the session's type registry before chaining.
    /// </summary>
    public Query(Session session, System.Type type) : this (session, session.Types[type]) { }

    public Query(IQuery template) : this(template.Session, template)
    {
    }

    /// <summary>
    /// ObjectType and OrderBy are copied through their setters. The conditions are cloned, not
    /// shared, so changing the copy leaves the template untouched.
    /// </summary>
    public Query(Session session, IQuery template)  : this(session)
    {
      ObjectType = template.ObjectType;
      OrderBy = template.OrderBy;
      CopyConditionsFrom(template);
    }

    #endregion

    public void OnBeforeExecute()
    {
      cancelled = false;
      isSearching = true;
    }

    /// <summary>
    /// The exception is not inspected. Both flags are reset whether the search succeeded, failed or
    /// was cancelled.
    /// </summary>
    public void OnAfterExecute(Exception exception)
    {
      cancelled = false;
      isSearching = false;
    }

    public void DoCancelCheck()
    {
      if (cancelled)
        throw new SearchCancelledException(cancelMessage);
    }

    /// <summary>
    /// A request made when no search is running is dropped, and OnBeforeExecute also clears any
    /// leftover flag, so a stale request cannot cancel the next run.
    /// </summary>
    public void CancelExecute(string message)
    {
      if (isSearching)
      {
        cancelled = true;
        cancelMessage = message;
      }
    }

    public override string ToString()
    {
      // The cast to object forces a reference null check and avoids any overloaded == on Type.
      // With a type whose ShortName is "Order", the result is "Order query".
      if ((object)ObjectType == null)
        return base.ToString();
      return ObjectType.ShortName + " query";
    }

    #region QueryChanged
    public event EventHandler<QueryChangedArgs> QueryChanged;
    public virtual void OnQueryChanged(object sender, QueryChangedArgs args) {
      if (QueryChanged != null)
        QueryChanged(sender, args);
    }
    #endregion
  }

  /// <summary>
  /// Carries either the name of a changed property, the changed condition, or both. Conditions use
  /// the two-argument form with "Value".
  /// </summary>
  public class QueryChangedArgs : EventArgs
  {
    private readonly string changedProperty;
    private readonly IQueryCondition changedCondition;

    public QueryChangedArgs(string changedProperty)
    {
      this.changedProperty = changedProperty;
    }

    public QueryChangedArgs(IQueryCondition changedCondition)
    {
      this.changedCondition = changedCondition;
    }

    public QueryChangedArgs(IQueryCondition changedCondition, string changedProperty)
    {
      this.changedCondition = changedCondition;
      this.changedProperty = changedProperty;
    }

    public IQueryCondition ChangedCondition
    {
      get
      {
        return changedCondition;
      }
    }

    public string ChangedProperty
    {
      get
      {
        return changedProperty;
      }
    }
  }
}
