/*
 * Runs as a repeating runtime service. In an outer read-committed transaction it loads
 * QueryCondition objects whose Owner equals 0 and removes each one in its own transaction, so a
 * failure is rolled back and logged, when ErrorLog is registered, without stopping the rest. It
 * then raises the static ExecuteCleanup event for extra cleanup work and commits.
 */
using DataObjects.NET;
using System;
using Alrato.Data.Entities;


namespace Alrato.Data.Services
{
  public abstract class CleanupService : RuntimeService
  {
    #region Delay
    /// <summary>
    /// Static, so every instance shares it; the default is one hour.
    /// </summary>
    static TimeSpan delay = new TimeSpan(1, 0, 0);
    public static TimeSpan Delay
    {
      get { return delay; }
      set { delay = value; }
    }
    #endregion

    #region Event

    public static event EventHandler ExecuteCleanup;

    #endregion

    public override void Execute()
    {
      TransactionController controller = Session.CreateTransactionController(TransactionMode.ReadCommitted);
      try
      {
        QueryResult result = Session.CreateQuery("Select QueryCondition Where Owner = 0").Execute();
        TransactionController queryConditionController;
        foreach (QueryCondition qc in result)
        {
          queryConditionController = Session.CreateTransactionController(TransactionMode.ReadCommitted);
          try
          {
            qc.Remove();
            queryConditionController.Commit();
          }
          catch (Exception e)
          {
            queryConditionController.Rollback();
            if (Session.Domain.Types[typeof(ErrorLog)] != null)
              Session.CreateObject<ErrorLog>(Session.User, e, 
                string.Format("CleanupService: Failed to remove {0}", qc));
          }
        }
        if (ExecuteCleanup != null)
          ExecuteCleanup(this, new EventArgs());
        controller.Commit();
      }
      catch (Exception e)
      {
        // A failure in the query, the loop or an ExecuteCleanup handler rolls back the outer
        // transaction and is logged.
        controller.Rollback();
        Session.CreateObject<ErrorLog>(Session.User, e, "Error on ClenaupService");
      }
    }

    public override TimeSpan GetDelay(Exception e)
    {
      // The same delay is returned whether or not the run failed.
      return delay;
    }
  }
}
