/*
 * Base for controllers that edit one data object of ObjectType. Assigning a different
 * SelectedObject records its ID, calls OnSelectedObjectChanged and then reloads it through
 * OnLoadObject inside an isolated transaction; IsLoadingObject is true during that load.
 * EventService_OnAfterChanges reloads or clears the selection when a change batch touches the
 * selected object, switching to the UI thread when needed. Tool clicks first save the view, then
 * either create a new object for the context's company profile or remove the selected object after
 * a Yes/No confirmation.
 */
using System;
using System.Windows.Forms;
using DataObjects.NET;
using DataObject = DataObjects.NET.DataObject;
using Alrato.Data;
using Alrato.Ff.App.Logic.Exceptions;
using Alrato.Ff.App.Logic.Properties;

namespace Alrato.Ff.App.Logic
{
	/// <summary>
	/// Provides logic for CRUD operations on single objects.
	/// </summary>
	public abstract class ObjectController: ControlControllerBase
	{
		private DataObject selectedObject;
		private long selectedObjectId;
		/// <summary>
		/// A counter rather than a flag, so nested loads keep IsLoadingObject true until the
		/// outermost load finishes.
		/// </summary>
		private int isLoadingObject;

		protected ObjectController(IControlView view) : base(view)
		{
		}

        public abstract Type ObjectType { get; }

		public DataObject SelectedObject
		{
			get { return selectedObject; }
			set
			{
				if(selectedObject==value)
					return;

				selectedObject= value;
				// The ID is stored separately so that change events can be matched against it;
				// null gives 0.
				selectedObjectId = (null!=value) ? value.ID : 0;
				OnSelectedObjectChanged();

				LoadObject();
			}
		}

		protected virtual void OnSelectedObjectChanged()
		{}

		private void LoadObject()
		{
            Session.TransactionalOperation transactionalLoad = null;

		    isLoadingObject++;
		    try {
		        if (null == transactionalLoad) {
                    transactionalLoad = () => OnLoadObject(SelectedObject);
		        }
		        ExecTransactionally(transactionalLoad);
		    } finally {
		        // The counter is decremented even when the load throws.
		        isLoadingObject--;
		    }
		}

		public bool IsLoadingObject
		{
			get { return isLoadingObject > 0; }
		}

		protected virtual void OnLoadObject(DataObject obj)
		{}

		protected void EventService_OnAfterChanges(BatchEventsArgs e)
		{
            // With nothing selected, change batches are ignored.
            if (null == selectedObject) return;
			foreach (ChangeEventArgs args in e.Events) {
				if (ChangeEventAppliesToObject(args)) {
					if(ChangeType.Remove == args.ChangeType) {
						if (View.InvokeRequired)
							View.Invoke((System.Threading.ThreadStart)ClearSelectedObject, null);
						else 
							ClearSelectedObject();
					} else {
						if (View.InvokeRequired)
							View.Invoke((System.Threading.ThreadStart) LoadObject, null);
						else
							LoadObject();
					}
					// Stops at the first matching event, so each batch causes at most one reload
					// or clear.
					break;
				}
			}
		}

		protected virtual bool ChangeEventAppliesToObject(ChangeEventArgs args) {
			// Subclasses can override this to react to changes of related objects as well.
			return args.DataObjectID == selectedObjectId;
		}

		private void ClearSelectedObject()
		{
			SelectedObject = null;
		}

		public virtual void OnToolClick(string key)
		{
			// The view is saved before any create or delete.
			View.Save();
			DataObject obj, o;
			switch (key) {
			case "NewObject":
				o = CreateObject();
				// If CreateObject returns null, the current selection is kept.
				if (null != o)
					SelectedObject = o;
				break;
			case "DeleteObject":
				obj = SelectedObject;
				if (null != obj && ConfirmRemove(obj))
					obj.Remove();
				break;
			}
		}

		public virtual DataObject CreateObject()
		{
			// Uses DataContext.Session rather than this controller's Session, and passes the
			// context's company profile to the creation call.
			return DataContext.Session.CreateObject(ObjectType, Context.CompanyProfile);
		}

        protected virtual bool ConfirmRemove(DataObject obj)
		{
			return ConfirmRemoveObject(obj, View);
		}
		
		public static bool ConfirmRemoveObject(DataObject obj, IWin32Window view) {
			if (null == obj)
				throw new ArgumentNullException("obj");
            // Both the message and the title are formatted with the object as their argument; only
            // a Yes answer returns true.
            return MessageBox.Show(view, string.Format(Resources.ConfirmDeleteObjectText, obj),
                string.Format(Resources.ConfirmDeleteObjectTitel, obj), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}
		
	}
}
