using DataObjects.NET;
using Alrato.Data.Exceptions;
using Alrato.Ff.Localization;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Rendering;
using System;
using System.Runtime.CompilerServices;

namespace Alrato.Ff.Core.Reporting
{
    /// <summary>
    /// Provides report render site funcionality.
    /// </summary>
    public class ReportRenderSite : IRenderSite
    {
        #region Fields

        /// <summary>
        /// Current data session.
        /// </summary>
        protected Session _session;

        private EventHandler _cancelRender;        

        #endregion

        #region Properties

        /// <summary>
        /// Current transaction controller.
        /// </summary>
        protected TransactionController _tc;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportRenderSite"/> class.
        /// </summary>
        /// <param name="session">Session object.</param>
        public ReportRenderSite(Session session)
        {
            this._session = session;
        }

        #endregion

        #region Events

        /// <summary>
        /// Static, so handlers receive errors from every render site; sender is always null.
        /// </summary>
        public static event EventHandler<ExceptionEventArgs> ReportCompileError;

        public static event EventHandler<ExceptionEventArgs> ReportRuntimeError;

        public event EventHandler CancelRender
        {
            add { this._cancelRender += value; }
            remove { this._cancelRender -= value; }
        }

        #endregion

        #region Interface methods

        /// <summary>
        /// Prepare render site to render process
        /// </summary>
        public void ProgressStart()
        {
            // Rendering runs inside one transaction opened here and ended in ProgressEnd.
            _tc = _session.CreateTransactionController();
        }

        /// <summary>
        /// Release all 
        /// </summary>
        public void ProgressEnd()
        {
            if (this._tc != null)
            {
                // A failed commit is rolled back and the exception is not rethrown, so the caller
                // does not see the failure.
                try
                {
                    this._tc.Commit();
                }
                catch
                {
                    this._tc.Rollback();
                }

                // Cleared so a second ProgressEnd call does nothing.
                this._tc = null;
            }
        }

        /// <summary>
        /// Rendering service
        /// </summary>
        /// <param name="state">Current state</param>
        /// <param name="subState">Current sub state</param>
        public void ShowProgress(string state, string subState)
        {
            // do nothing
        }

        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="e">Exception.</param>
        public void ShowError(Exception e)
        {
            // Errors passed to ShowError are raised as compile errors.
            if (ReportCompileError != null)
                ReportCompileError(null, new ExceptionEventArgs(e));
        }

        /// <summary>
        /// Called when the document is rendered.
        /// </summary>
        /// <param name="document">Rendered document</param>
        public void DocumentCompleted(Document document)
        {
            // do nothing
        }

        public void NotifyCancelRendering()
        {
            // do nothing
        }

        #endregion

        #region IRenderSite Members

        public void HandleException(Exception e)
        {
            if (ReportRuntimeError != null)
                ReportRuntimeError(null, new ExceptionEventArgs(e));
        }

        public bool HandleRenderingException(Exception e)
        {
            // Always returns true for every rendering exception.
            return true;
        }
        #endregion
    }
}
