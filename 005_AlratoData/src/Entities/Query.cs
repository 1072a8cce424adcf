/*
 * Query is a persistent, cancellable search definition that holds a list of conditions over one
 * object type and leaves OQL generation, execution and validation to the session's QueryService.
 * Changes to the query or its conditions are announced through the session's EventService, under
 * event names built from this object's type name and ID. A running search checks DoCancelCheck to
 * see whether another caller has requested cancellation, and OnBeforeExecute and OnAfterExecute
 * clear that request. A reference counter is updated whenever another object starts or stops
 * referring to the query.
 */
namespace Alrato.Data.Entities
{
  using System;
  using System.Collections.Generic;
  using DataObjects.NET;
  using DataObjects.NET.Attributes;
  using DataObjects.NET.Helpers;
  using DataObjects.NET.ObjectModel;
  using DataObjects.NET.Security;
  using Alrato.Data.Exceptions;
  using Alrato.Data.Query;
  using Alrato.Data.Services;

  [NotVersionized]
  public abstract class Query : DataObject, IQuery, IQueryConditionOwner
  {
    #region Cancel
    /// <summary>
    /// The lock keeps the cancel flag and its message consistent between CancelExecute and
    /// DoCancelCheck, which may run on different threads.
    /// </summary>
    private readonly object cancelExecuteLock = new object();
    private bool cancelExecute;
    private string cancelMessage;

    /// <summary>
    /// Only records the request, and nothing stops until the running search next calls
    /// DoCancelCheck; it is marked to run without a transaction.
    /// </summary>
    [Transactional(TransactionMode.None)]
    public void CancelExecute(string message)
    {
      lock (this.cancelExecuteLock) {
        this.cancelExecute = true;
        this.cancelMessage = message;
      }
    }

    /// <summary>
    /// Throws SearchCancelledException carrying the stored message while a cancel is pending, and
    /// does nothing otherwise; the flag stays set until OnBeforeExecute or OnAfterExecute clears
    /// it.
    /// </summary>
    public virtual void DoCancelCheck()
    {
      lock (this.cancelExecuteLock) {
        if (this.cancelExecute) {
          throw new SearchCancelledException(this.cancelMessage);
        }
      }
    }

    [Transactional(TransactionMode.None)]
    public void CancelExecute()
    {
      CancelExecute("The search was cancelled");
    }

    #endregion

    #region Properties

    public abstract DateTime Created { get; }

    [Validator(typeof(DisallowLongerThan), 1000)]
    [Nullable(true)]
    [SqlType(SqlType.Text, DriverTypes = "MSAccess")]
    [Length(1000, DriverTypes = "!MSAccess")]
    public abstract string OrderBy { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [Nullable(true)]
    [Length(50)]
    [Validator(typeof(DisallowLongerThan), 50)]
    [Indexed]
    public abstract string Name { get; set; }

    [AutoFixup(AutoFixupAction.None)]
    public abstract DataObject Owner { get; set; }

    /// <summary>
    /// Conditions are contained in this query and paired with QueryCondition.Owner, so adding a
    /// condition here and setting its Owner describe the same link.
    /// </summary>
    [ChangesTracking(ChangesTrackingMode.ThroughOwner)]
    [ItemType(typeof(QueryCondition)), Contained(true)]
    [PairTo(typeof(QueryCondition), "Owner")]
    public abstract DataObjectCollection<QueryCondition> Conditions { get; }

    /// <summary>
    /// Maps a property to a database field with .NET Type mapping.
    /// </summary>
    [DbName("ObjectType")]
    protected abstract int ObjectTypeID { get; set; }

    /// <summary>
    /// Determines for how long the query results should be cached.
    /// </summary>
    /// <value>The cache timeout.</value>
    public abstract TimeSpan CacheTimeout { get; set; }

    /// <summary>
    /// Has no setter; OnReference and OnDereference change it through SetProperty.
    /// </summary>
    public abstract int RefCount { get; }

    #endregion

    #region IQuery Members

    /// <summary>
    /// Builds a new list on every access and fills it with AddWithNoRegistering from the persistent
    /// Conditions collection.
    /// </summary>
    IQueryConditionList Alrato.Data.Query.IQueryConditionOwner.Conditions {
      get
      {
        IQueryConditionList clist = new IQueryConditionList(this);
        foreach (IQueryCondition queryCondition in this.Conditions)
          clist.AddWithNoRegistering(queryCondition);
        return clist;
      }
    }

    /// <summary>
    /// Stored as the type's numeric ID in ObjectTypeID; null is saved as 0, and the getter returns
    /// null for any ID not above 0.
    /// </summary>
    [NotPersistent]
    public virtual DataObjects.NET.ObjectModel.Type ObjectType
    {
      get { return this.ObjectTypeID > 0 ? this.Session.Types.FindByID(this.ObjectTypeID) : null; }
      set
      {
        if (value != null)
          this.ObjectTypeID = value.ID;
        else
          this.ObjectTypeID = 0;
      }
    }

    private QueryService QueryService
    {
      get { return (QueryService)this.Session.GetService(typeof(QueryService)); }
    }
    #endregion

    /// <summary>
    /// The creating user, if any, is granted OwnerPermission; Created has only a getter, so it is
    /// written through SetProperty.
    /// </summary>
    protected override void OnCreate()
    {
      // The user that creates the query becomes the owner.
      if (Session.User != null)
        Permissions.Allow(Session.User, DataObjects.NET.Security.Permissions.OwnerPermission.Value, false);

      SetProperty("Created", DateTime.Now);

      base.OnCreate();
    }

    /// <summary>
    /// The overloads chain downward, so OnCreate(type, owner) runs OnCreate(type), which runs
    /// OnCreate() before ObjectType and then Owner are set.
    /// </summary>
    protected virtual void OnCreate(System.Type objectType)
    {
      OnCreate();
      ObjectType = Session.Types[objectType];
    }

    protected virtual void OnCreate(System.Type objectType, DataObject owner)
    {
      OnCreate(objectType);
      Owner = owner;
    }

    /// <summary>
    /// Copies ObjectType, OrderBy and every template condition, after the base creation has set
    /// ownership and Created.
    /// </summary>
    protected virtual void OnCreate(IQuery template)
    {
      OnCreate();
      ObjectType = template.ObjectType;
      OrderBy = template.OrderBy;
      CopyConditionsFrom(template);
    }

    /// <summary>
    /// Asks QueryService to create a new condition for this query from each template condition,
    /// then adds it to Conditions.
    /// </summary>
    public virtual void CopyConditionsFrom(Alrato.Data.Query.IQueryConditionOwner template)
    {
      foreach (IQueryCondition condition in template.Conditions)
        Conditions.Add(QueryService.CreateQueryCondition(this, condition));
    }

    /// <summary>
    /// Linear scan that returns the first condition with a matching key, or null when none matches.
    /// </summary>
    public virtual IQueryCondition GetConditionByKey(string key)
    {
      foreach (QueryCondition qc in Conditions) {
        if (qc.Key == key)
          return qc;
      }
      return null;
    }

    /// <summary>
    /// Adds the condition identified by the type parameter T.
    /// </summary>
    [Transactional(TransactionMode.None)]
    public T AddCondition<T>(params object[] conditionParameters) 
      where T : class, IQueryCondition
    {
      // Opens its own controller that requires a transaction, creates the condition, raises
      // QueryChanged with it and commits; any failure rolls back and is rethrown wrapped with the
      // full name of T.
      var tc = Session.CreateTransactionController(TransactionMode.TransactionRequired);
      try {
        T t = Session.GetService<QueryService>().
          CreateQueryCondition<T>(this, conditionParameters);
        OnQueryChanged(this, new QueryChangedArgs
          (t));
        tc.Commit();

        return t;
      }
      catch (Exception ex)
      {
        tc.Rollback(ex);
        throw new Exception("Failed to add condition of type " + typeof(T).FullName, ex);
      }
    }

    /// <summary>
    /// Every content change raises QueryChanged with the name "Conditions", whatever property
    /// changed, before the base handler runs.
    /// </summary>
    protected override void OnPropertyContentChanged(string name, Culture culture, object value)
    {
      OnQueryChanged(this, new QueryChangedArgs("Conditions"));
      base.OnPropertyContentChanged(name, culture, value);
    }

    /// <summary>
    /// Security checks are suspended for the write, so the counter changes under the current user's
    /// rights; OnDereference mirrors this with a decrement.
    /// </summary>
    protected override void OnReference(DataObject referer, string propertyName, Culture culture)
    {
      using (CreateSecurityDisabler()) {
        SetProperty("RefCount", RefCount + 1);
      }
      base.OnReference(referer, propertyName, culture);
    }

    protected override void OnDereference(DataObject referer, string propertyName, Culture culture)
    {
      using (CreateSecurityDisabler()) {
        SetProperty("RefCount", RefCount - 1);
      }
      base.OnDereference(referer, propertyName, culture);
    }

    #region Events
    #region Execute events

    /// <summary>
    /// Both execute hooks clear the cancel flag so that a cancel from one run does not stop the
    /// next.
    /// </summary>
    public virtual void OnBeforeExecute()
    {
      cancelExecute = false;
    }

    public virtual void OnAfterExecute(Exception exception)
    {
      cancelExecute = false;
    }

    #endregion

    #region QueryChanged events

    /// <summary>
    /// Listeners are stored in EventService under a name unique to this query instance, so they
    /// hear only this object's changes.
    /// </summary>
    public event EventHandler<QueryChangedArgs> QueryChanged
    {
      add { EventService.RegisterEventListener(GetEventName("QueryChanged"), value, false); }
      remove { EventService.UnregisterEventListener(GetEventName("QueryChanged"), value, false); }
    }

    /// <summary>
    /// For internal use only. Call OnQueryChanged in derived classes.
    /// </summary>
    public virtual void OnQueryChanged(object sender, QueryChangedArgs args)
    {
      // The event is raised with this query as sender, whatever sender is passed in.
      Session.GetService<EventService>().RaiseEvent(GetEventName("QueryChanged"), this, args);
    }

    #endregion

    #region ValidateObject events

    public event EventHandler<ValidateObjectArgs> ValidateObject
    {
      add { EventService.RegisterEventListener(GetEventName("ValidateObject"), value, false); }
      remove { EventService.UnregisterEventListener(GetEventName("ValidateObject"), value, false); }
    }


    public event EventHandler<ValidateObjectArgs> ValidateObjectOnExecuteSearch
    {
      add { EventService.RegisterEventListener(GetEventName("ValidateObjectOnExecuteSearch"), value, false); }
      remove { EventService.UnregisterEventListener(GetEventName("ValidateObjectOnExecuteSearch"), value, false); }
    }

    public virtual void OnValidateObjectOnExecuteSearch(ValidateObjectArgs args)
    {
      EventService es = Session.GetService<EventService>();
      es.RaiseEvent(GetEventName("ValidateObjectOnExecuteSearch"), this, args);
    }

    #endregion

    #region event name internal

    /// <summary>
    /// For example, a type whose node name is PersonQuery and an ID of 42 give
    /// "PersonQuery_42_QueryChanged".
    /// </summary>
    private string GetEventName(string name)
    {
      return ((Node)Type).Name + "_" + ID + "_" + name;
    }

    #endregion

    #region QueryChangedAfterCommit events

    /// <summary>
    /// Uses the same "QueryChanged" name as QueryChanged but passes true as the last argument to
    /// EventService.
    /// </summary>
    public event EventHandler<QueryChangedArgs> QueryChangedAfterCommit {
      add { EventService.RegisterEventListener(GetEventName("QueryChanged"), value, true); }
      remove 
      {
        EventService.UnregisterEventListener(GetEventName("QueryChanged"), value, true);
      }
    }

    #endregion
    #endregion

    /// <summary>
    /// Gets the visible conditions.
    /// </summary>
    /// <value>The visible conditions.</value>
    [NotPersistent]
    public virtual List<IQueryCondition> VisibleConditions
    {
      // Skips conditions that are hidden or being removed, and returns a new list on each call.
      get 
      {
        var vc = new List<IQueryCondition>();

        foreach (QueryCondition queryCondition in Conditions)
          if (queryCondition.Hidden == false && queryCondition.IsRemoving == false)
            vc.Add(queryCondition);

        return vc;
      }
    }

    #region Generate filter

    /// <summary>
    /// Filter text and parameters are built by QueryService from this query, optionally limited to
    /// one condition.
    /// </summary>
    public virtual string GetOQLString(string filter)
    {
      return QueryService.GetOQLString(this, filter);
    }
    public virtual string GetOQLString(string filter, IQueryCondition singleCondition)
    {
      return QueryService.GetOQLString(this, filter, singleCondition);
    }
    public virtual List<QueryParameter> GetOQLParameters(IQueryCondition singleCondition)
    {
      return QueryService.GetOQLParameters(this, singleCondition);
    }

    public virtual List<QueryParameter> GetOQLParameters()
    {
      return QueryService.GetOQLParameters(this);
    }

    #endregion

    #region Execute query

    /// <summary>
    /// Each Execute overload hands the query to QueryService.ExecuteSearch; the paging overload
    /// also returns the total hit count through resultCount.
    /// </summary>
    public virtual QueryResult Execute()
    {
      return this.QueryService.ExecuteSearch(this);
    }

    public virtual QueryResult Execute(int startIndex, int count, bool approxResultCount, out int resultCount)
    {
      return this.QueryService.ExecuteSearch(this, startIndex, count, approxResultCount, out resultCount);
    }

    public virtual QueryResult Execute(string filter)
    {
      return this.QueryService.ExecuteSearch(this, filter);
    }

    public virtual QueryResult Execute(QueryCondition singleCondition)
    {
      return this.QueryService.ExecuteSearch(this, singleCondition);
    }

    public virtual QueryResult Execute(string filter, QueryCondition singleCondition)
    {
      return this.QueryService.ExecuteSearch(this, filter, singleCondition);
    }

    #endregion

    /// <summary>
    /// QueryService gives the first verdict, then ValidateObject listeners receive the args, and
    /// IsValid is read only after they have run.
    /// </summary>
    public virtual bool Validates(DataObject o)
    {
      ValidateObjectArgs args = new ValidateObjectArgs(o, QueryService.Validate(this, o));
      EventService es = this.Session.GetService<EventService>();
      es.RaiseEvent(this.GetEventName("ValidateObject"), this, args);
      return args.IsValid;
    }

    #region SecurityObject Members

    /// <summary>
    /// The query's security parent is the security service's QueryContainer, read with security
    /// checks suspended.
    /// </summary>
    public override DataObject SecurityParent
    {
      get
      {
        using (CreateSecurityDisabler())
          return ServiceShortcuts.GetSecurityService(Session).QueryContainer;
      }
    }

    /// <summary>
    /// The conditions are the security children, so permissions pass from the query to them.
    /// </summary>
    public override QueryResult SecurityChildren
    {
      get
      {
        using (CreateSecurityDisabler())
          return Session.CreateQueryResult(Conditions.GetIDs());
      }
    }

    #endregion

    #region IQueryConditionOwner Members

    /// <summary>
    /// For example, an object type with ShortName "Person" and Name "Active" gives "Person query
    /// (Active)"; when Name is empty, only "Person query" is returned.
    /// </summary>
    public override string ToString()
    {
      if (ObjectType == null)
        return base.ToString();

      string name = ObjectType.ShortName + " query";
      if (String.IsNullOrEmpty(Name) == false)
        name += " (" + Name + ")";
      return name;
    }

    #endregion
  }
}
