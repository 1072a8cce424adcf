using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using DataObjects.NET;
using DataObjects.NET.UI;
using DataObjects.NET.Security;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Data.Exceptions;
using DataObjects.NET.Services;
using DataObject = DataObjects.NET.DataObject;
using Permissions = DataObjects.NET.Security.Permissions;

namespace Alrato.WinForms
{
    /// <summary>
    /// A classy UserControl
    /// </summary>
    public partial class WinfraUserControl : UserControl, System.ComponentModel.ISupportInitialize
    {
        #region Fields

        private bool _dirty;
        protected bool IsInitiating = false;
        protected internal int VersionID = 0;

        #endregion

        #region Static fields

        private static Form _MainForm;
        private static Session s = null;
        private static string _DataFormName = "";
        private static Assembly _DataFormAssembly = null;

        #endregion

        #region Static properties

        public static Form MainForm
        {
            get { return _MainForm; }
            set { _MainForm = value; }
        }

        /// <summary>
        /// Gets or sets the session. Used when reading the data from the server
        /// </summary>
        public static Session Session
        {
            get { return s ?? Settings.Session; }
            set { s = value; }
        }

        public static string DataFormName
        {
            get { return _DataFormName; }
            set { _DataFormName = value; }
        }

        public static Assembly DataFormAssembly
        {
            get { return _DataFormAssembly; }
            set { _DataFormAssembly = value; }
        }

        #endregion

        public WinfraUserControl()
        {
            // Off by default; dirty tracking for child controls is wired up in OnLoad only when
            // this is set.
            AssignChangeEvents = false;
            bm.DataBindingError += new BindingErrorEventHandler(bm_DataBindingError);

            try
            {
                // Wait cursor stays until OnLoad resets it; the catch keeps construction from
                // failing where setting the cursor is not supported.
                Cursor = Cursors.WaitCursor;
            }
            catch {
                //jaksÆ backup her-kode. Windows CE greia
            }
        }

        #region Variables

        /// <summary>
        /// The field indicates if the save functionality on this UserControl/DataForm should
        /// be disabled ifthe user only has read access to the object.
        /// </summary>
        private bool _disableSaveOnNoAccess = true;

        protected BindingManager bm = new BindingManager();
        private bool enableDirtyDetection = true;
        private bool alwaysReloadOnSave = false;

        /// <summary>
        /// Counter that says wether dirty detection should be resumed or not. If
        /// suspended twice, ResumeControlsChangeEvents must be called twice.
        /// </summary>
        private int suspendDirtyDetectionCount = 0;

        private bool ignoreAutoEvents = true;

        #endregion

        /// <summary>
        /// Wether Dirty detection should be turned on or off.
        /// </summary>
        [DefaultValue(true)]
        public bool EnableDirtyDetection
        {
            get { return enableDirtyDetection; }
            set { enableDirtyDetection = value; }
        }

        /// <summary>
        /// If this property is set to TRUE then Save() will always
        /// reload this form after the save.
        /// </summary>
        [DefaultValue(false)]
        public bool AlwaysReloadOnSave
        {
            get { return alwaysReloadOnSave; }
            set { alwaysReloadOnSave = value; }
        }

        /// <summary>
        /// If True, events that are notified as being automatic are not taken into account when reloading
        /// </summary>
        [DefaultValue(true)]
        public bool IgnoreAutoEvents
        {
            get { return ignoreAutoEvents; }
            set { ignoreAutoEvents = value; }
        }

        protected virtual void DataObject_AfterChanges(BatchEventsArgs e)
        {
            // If we are in a save operation, ignore notices of changes
            if (IsSaving || EditingObjectID == 0) return;

            foreach (ChangeEventArgs ev in e.Events)
            {
                if (ev.DataObjectID == EditingObjectID)
                {
                    // If it was removed, we need to clear the object
                    if (ev.ChangeType == ChangeType.Removed)
                    {
                        _dirty = false;
                        // Setting EditingObject resets Dirty at the end anyway; clearing _dirty
                        // first keeps the state consistent if that setter fails early.
                        EditingObject = null;
                    }
                    else if (ev.ChangeType == ChangeType.Updated)
                    {
                        // With IgnoreAutoEvents on, automatic updates never trigger a reload; a
                        // reload also needs the version to differ from the one last loaded.
                        if (!ignoreAutoEvents || (!ev.IsAutoEvent))
                        {
                            if (VersionID != ev.VersionID)
                            {
                                Reload();
                            }
                        }
                    }
                }
            }
        }

        protected virtual void DataObject_BeforeChanged(CancelableAutoChangeEventArgs e)
        {
            // If we are in a save operation, ignore notices of changes
            if (IsSaving || EditingObjectID == 0) return;

            // if we are dirty and it's our object, we need to save() or reload() before we remove it
            if (Dirty && e.DataObjectID == EditingObjectID)
            {
                // Focus brings this control forward so the user sees which form the question
                // refers to.
                Focus();
                DialogResult res = MessageBox.Show(this, "Dette objektet endres nå fra et annet sted i programmet. Ønsker du å lagre endringene her først?", "Lagre?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                if (res == DialogResult.Cancel)
                {
                    // Cancelling here asks the other part of the program to abandon its change;
                    // Yes saves and No discards local edits by reloading.
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    Save();
                }
                else
                    Reload();
            }
        }

        #region System.ComponentModel.ISupportInitialize Members

        public virtual void BeginInit()
        {
        }

        public virtual void EndInit()
        {
        }

        #endregion

        private void bm_DataBindingError(object sender, BindingErrorEventArgs args)
        {
            // Binding errors are rethrown instead of swallowed, so they surface to the caller of
            // the binding operation.
            throw args.Exception;
        }

        /// <summary>
        /// Stops dirty detection
        /// </summary>
        public void SuspendDirtyDetection()
        {
            suspendDirtyDetectionCount++;
        }
        
        /// <summary>
        /// Resumes dirty detection. If SuspendDirtyDetection has been called twice, 
        /// ResumeDirtyDetection must be called twice.
        /// </summary>
        public void ResumeDirtyDetection()
        {
            suspendDirtyDetectionCount--;
        }


        /// <summary>
        /// Thrown when an error occurs while performing Save()
        /// </summary>
        public event ExceptionEventHandler SaveError;


        #region Functions implemented to update the activity log

        /// <summary>
        /// Kalles når filter og validerig er behandlet
        /// </summary>
        /// <returns>True hvis man skal gå videre med lagring av skjema</returns>
        protected virtual bool OnValidateData()
        {
            return true;
        }
        #endregion

        #region Some new methods

        /// <summary>
        /// The EventService that the event handler should register the events to
        /// and the Session whose EventService will be used for all the events
        /// </summary>
        protected EventService EventService
        {
            get
            {
                // Resolved lazily and cached, so the service is taken from the session available
                // at first use; stays null while there is no session.
                if (m_EventService == null && Session != null)
                {
                    m_EventService = (EventService)Session.GetService(typeof(EventService));
                }
                return m_EventService;
            }
        }
        private Alrato.Data.Services.EventService m_EventService;

        /// <summary>
        /// Call this method when you want the changes of the editing object saved
        /// </summary>
        public virtual void Save()
        {
            Save(null);
        }

        public virtual void Save(Control singleControl)
        {
            if (!OnValidateData())
                return;

            if (!Validate())
                return;

            // if we have no session,  yes... well, where do we save then?
            if (Session == null)
                return;

            // Prepare the user interface for the save
            if (MainForm != null)
                MainForm.SuspendLayout();
            this.SuspendLayout();

            // The first transaction covers only the writes made by OnSave; it is committed before
            // any reload so the reload reads the saved state.
            TransactionController transaction = Session.CreateTransactionController(TransactionMode.Default | TransactionMode.Update);           
            _IsSaving = true;

            try
            {
                // Tracks every object touched while OnSave runs; its TotalCount decides below
                // whether a reload is needed at all.
                TrackingSet ts = new TrackingSet(Session, TrackingOptions.All, true);

                OnSave(singleControl);

                ts.StopTracking();

                // Setting transaction to null after commit tells the catch block not to roll back
                // an already committed transaction when the reload step fails.
                transaction.Commit();
                transaction = null;


                TransactionController transaction2 = Session.CreateTransactionController(TransactionMode.Default | TransactionMode.Update);
                try
                {
                    // Reloads only if something was actually changed or AlwaysReloadOnSave is set,
                    // so values the server may have altered during the save become visible.
                    if (alwaysReloadOnSave || ts.TotalCount > 0) // if anything is changed-> refetch from server to checkprocess-rules (depending on the database-objects, the server might have changed some values...)
                    {
                        Reload();
                        if (EditingObject is DataObject)
                        {
                            // Raised after the reload so other listeners see the refreshed object;
                            // the IsSaving check keeps this form from reacting to its own notice.
                            EventService.ChangedEvent((DataObject)EditingObject);
                        }
                    }
                    transaction2.Commit();
                }
                catch
                {
                    transaction2.Rollback();
                    throw;
                }            
            }
            catch (Exception e)
            {
                // Failures from the reload step arrive here too, with the first transaction
                // already committed and transaction null, so only the second one was rolled back.
                if (transaction != null)
                    transaction.Rollback();

                // if it's a new object that was put in edit mode, but failed when
                // creating it, we want to set empty edit mode
                if (_EditingObject is DataObject && ((DataObject)_EditingObject).State == DataObjectState.Created)
                    _EditingObject = null;

                // A SaveError subscriber replaces the general error handler; the exception is
                // never rethrown from Save.
                if (SaveError != null)
                {
                    SaveError(this,new ExceptionEventArgs(e));
                }
                else
                {
                    Settings.InvokeGeneralError(this, new ExceptionEventArgs(e,"Failed to save"));
                }
            }
            finally
            {
                // Cleared in finally so change notices are handled again even after a failed save.
                _IsSaving = false;

                // Restore the user interface after the save
                this.ResumeLayout();
                if (MainForm != null)
                    MainForm.ResumeLayout();
            }
        }


        /// <summary>
        /// This method should be overridden and provide all code for saving the data in
        /// the form
        /// </summary>
        public virtual void OnSave(Control singleControl)
        {

        }

        /// <summary>
        /// Reassigning the same object runs the EditingObject setter, which calls
        /// OnEditingObjectUpdated and OnEditingObjectChanged and clears Dirty.
        /// </summary>
        public virtual void Reload()
        {
            // refresh EditingObject
            EditingObject = this._EditingObject;
        }
        #endregion

        protected object _EditingObject
        {
            get { return __EditingObject; }
            set
            {
                // Remembers the version being shown; change notices with the same version are
                // treated as already loaded.
                if (value is DataObject) VersionID = ((DataObject)value).VersionID;
                __EditingObject = value;
            }
        }
        private object __EditingObject = null;

        long editingObjectID = 0;
        public long EditingObjectID
        {
            get { return editingObjectID; }
        }

        /// <summary>
        /// The object that the form should display and edit. Use this
        /// instead of refering to specific properties not to break binding.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object EditingObject
        {
            get { return _EditingObject; }
            set
            {

                _IsEditingObjectChanging = true;

                TransactionController transaction = null;

                if (Session != null)
                    transaction = Session.CreateTransactionController(TransactionMode.ReadCommitted | TransactionMode.Update);
                try
                {         
                    // Same non-null object means a refresh, so the ID is kept; any other value
                    // sets the ID from a DataObject or to 0.
                    if (_EditingObject == value && value != null)
                    {
                        OnEditingObjectUpdated();
                    }
                    else
                    {
                        if (value is DataObject)
                        {
                            editingObjectID = ((DataObject)value).ID;
                        }
                        else
                        {
                            editingObjectID = 0;
                        }
                    }    

                    _EditingObject = value;

                    OnEditingObjectChanged();

                    if (transaction != null) transaction.Commit();
                }
                catch (Exception e)
                {
                    if (transaction != null) transaction.Rollback();
                    // Errors while opening are reported, not thrown, and Dirty is still cleared
                    // after the finally block.
                    Settings.InvokeGeneralError(this, new ExceptionEventArgs(e, string.Format("Det skjedde en feil ved åpning av objektet \"{0}\".", _EditingObject)));
                }
                finally
                {
                    _IsEditingObjectChanging = false;
                }
                // Every assignment leaves the form clean, whether the load succeeded or not.
                Dirty = false;
            }
        }

        protected virtual void OnEditingObjectUpdated()
        {
            
        }

        private bool _IsEditingObjectChanging = false;
        /// <summary>
        /// True if the EditingObject is changing right now
        /// </summary>
        public bool IsEditingObjectChanging
        {
            get { return _IsEditingObjectChanging; }
        }

        /// <summary>
        /// Called when the Editing Object has changed. This method can be 
        /// overrided by implementors and is always called with the new object
        /// </summary>
        protected virtual void OnEditingObjectChanged()
        {

        }
        

        void ChildControl_Dirty(object sender, DirtyEventArgs e)
        {
            //If we are in suspended mode, ignore the event
            if (suspendDirtyDetectionCount <= 0)
            {
                if (EnableDirtyDetection)
                    Dirty = e.IsDirty;
            }
        }

        private bool _IsSaving = false;
        /// <summary>
        /// True if the form is saving right now
        /// </summary>
        protected bool IsSaving
        {
            get
            {
                return _IsSaving;
            }
        }

        /// <summary>
        /// Should the save functionality on this UserControl/DataForm be disabled ifthe user only has read access to the object.
        /// </summary>
        public virtual bool DisableSaveOnNoAccess
        {
            get { return _disableSaveOnNoAccess; }
            set { _disableSaveOnNoAccess = value; }
        }
        
        public virtual bool Dirty
        {
            get { return _dirty; }
            set
            {
                //If the session is Readonly, we will not allow editing
                if (Session != null && Session.IsReadOnly)
                {
                    _dirty = false;
                    return;
                }

                if (DisableSaveOnNoAccess && 
                    EditingObject is DataObject &&
                    !((DataObject)EditingObject).IsAllowed(Permissions.ChangePermission.Value))
                {
                    _dirty = false;
                    return;
                }

                _dirty = value;
            }
        }

        public event System.ComponentModel.CancelEventHandler DirtyClosing;
        protected virtual void InvokeDirtyClosing(object sender, CancelEventArgs e)
        {
            if (DirtyClosing != null)
                DirtyClosing(sender, e);
        }

        [DefaultValue(false)]
        public bool AssignChangeEvents { get; set; }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                Cursor = Cursors.Default;

                // Subscribed on load and removed in Dispose; any failure here is silently ignored
                // by the empty catch.
                EventService.AfterChanges += new BatchEventsHandler(DataObject_AfterChanges);
                EventService.BeforeChanged += new CancelableChangeEventHandler(DataObject_BeforeChanged);

                if (AssignChangeEvents)
                {
                    AssignChangeEvent(this);
                }
            }
            catch { }
        }

        #region Fix for non-datebinded controls (grids)

        public void AssignChangeEvent(Control c)
        {
            IDirtyDetection dc = c as IDirtyDetection;

            if (dc != null)
            {
                // Controls that need preparing set up their own detection before the Dirty handler
                // is attached.
                if (c is IDirtyNeedsPrepare)
                    ((IDirtyNeedsPrepare)c).SetUpDirtyDetection();

                IDirtyDetection cc = c as IDirtyDetection;

                if (cc.EnableDirtyDetection)
                {
                    cc.Dirty += new DirtyEventHandler(ChildControl_Dirty);
                }

                // Children are only walked when the control allows it; otherwise its own Dirty
                // event stands for the whole subtree.
                if (cc.EnableDirtyDetectionForChildren)
                {
                    c.ControlAdded += new ControlEventHandler(c_ControlAdded);
                    c.ControlRemoved += new ControlEventHandler(c_ControlRemoved);
                    foreach (Control cs in c.Controls)
                        AssignChangeEvent(cs);
                }
            }
            else
            {
                // Plain containers are watched for added and removed children so controls created
                // later are wired up as well.
                c.ControlAdded += new ControlEventHandler(c_ControlAdded);
                c.ControlRemoved += new ControlEventHandler(c_ControlRemoved);
                foreach (Control cs in c.Controls)
                    AssignChangeEvent(cs);
            }
        }

        /// <summary>
        /// Mirrors AssignChangeEvent so a removed subtree drops every handler attached to it.
        /// </summary>
        void c_ControlRemoved(object sender, ControlEventArgs e)
        {
            IDirtyDetection cc1 = e.Control as IDirtyDetection;
            if (cc1 != null)
            {
                if (cc1.EnableDirtyDetection)
                {
                    cc1.Dirty -= new DirtyEventHandler(ChildControl_Dirty);
                }
                if (cc1.EnableDirtyDetectionForChildren)
                {
                    foreach (Control cs in e.Control.Controls)
                        c_ControlRemoved(null, new ControlEventArgs(cs));
                }
            }
            else
            {
                e.Control.ControlAdded -= new ControlEventHandler(c_ControlAdded);
                e.Control.ControlRemoved -= new ControlEventHandler(c_ControlRemoved);
                foreach (Control cs in e.Control.Controls)
                    c_ControlRemoved(null, new ControlEventArgs(cs));
            }
        }

        void c_ControlAdded(object sender, ControlEventArgs e)
        {
            AssignChangeEvent(e.Control);
        }
        #endregion
    }
}
