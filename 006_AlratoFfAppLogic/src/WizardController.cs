/*
 * Base class for wizard dialogs. It tracks the current and previous step view, shows steps in an
 * IWizardView, and stores one delegate with optional arguments for each of the back, next, finish
 * and cancel buttons. Subclasses register handlers for each step; registering sets the button
 * caption and enables the button only when a handler is given. Clicks from the view are dispatched
 * to the stored delegates, and step views are created on demand through the bootstrapper and
 * parented to the wizard view.
 */
using System;
using System.Windows.Forms;

namespace Alrato.Ff.App.Logic
{
	public class WizardController : ControlControllerBase
	{
		/// <summary>
		/// Parameterless delegate type that subclasses use for button handlers.
		/// </summary>
		public delegate void ClickHandler();

		#region Fields

		private IControlView currentView;
		private IControlView lastView;

		/// <summary>
		/// Each button keeps a delegate and its arguments; a null argument array means the delegate
		/// is called without arguments.
		/// </summary>
		private Delegate backHandler;
		private object[] backHandler_params;

		private Delegate cancelHandler;
		private object[] cancelHandler_params;

		private Delegate finishHandler;
		private object[] finishHandler_params;

		private Delegate nextHandler;
		private object[] nextHandler_params;
		#endregion


		#region Constructors

		public WizardController(IWizardView view)
			: base(view)
		{
			// Starts with back, next and finish disabled and with cancel closing the form.
			RegisterBackHandler(null);
			RegisterNextHandler(null);
			RegisterFinishHandler(null);
			RegisterCancelHandler();
		}

		#endregion


		#region Properties

		public new IWizardView View
		{
			get { return (IWizardView)base.View; }
		}

		public IControlView LastView
		{
			get { return lastView; }
		}

		public IControlView CurrentView
		{
			get { return currentView; }
			set
			{
				// Assigning the same view again does nothing, so LastView keeps the step before
				// it.
				if (currentView != value)
				{
					lastView = currentView;
					currentView = value;
					View.ShowView(value);
					OnCurrentViewChanged(currentView);
					// The default button is chosen from the next handler registered at this
					// moment: Next if there is one, otherwise Finish. Subclasses that assign
					// CurrentView before registering handlers get the choice made from the
					// previous step's handlers.
					if (nextHandler != null)
						MakeNextDefault();
					else MakeFinishDefault();
				}
			}
		}

		#endregion


		#region Methods

		public void SetActiveView(IControlView view)
		{
			CurrentView = view;
		}

		/// <summary>
		/// Hook called after the new view is shown and before the default button is chosen; empty
		/// here.
		/// </summary>
		protected virtual void OnCurrentViewChanged(IControlView activeStep) { }

		// BackHandler
		protected void RegisterBackHandler(Delegate backHandler, params object[] parameters)
		{
			RegisterBackHandler(Properties.Resources.Wizard_Back, backHandler, parameters);
		}
		// Default
		public void MakeNextDefault()
		{
			View.MakeNextDefault();
		}

		public void MakeBackDefault()
		{
			View.MakeBackDefault();
		}

		public void MakeCancelDefault()
		{
			View.MakeCancelDefault();
		}

		public void MakeFinishDefault()
		{
			View.MakeFinishDefault();
		}

		// BackHandler
		protected void RegisterBackHandler(string text, Delegate handler, params object[] parameters)
		{
			this.backHandler = handler;
			// An empty params array is stored as null so DynamicInvoke receives no arguments.
			this.backHandler_params = (parameters.Length == 0) ? null : parameters;
			View.SetBack(text, (handler != null));
		}

		// NextHandler
		protected void RegisterNextHandler(Delegate handler, params object[] parameters)
		{
			RegisterNextHandler(Properties.Resources.Wizard_Next, handler, parameters);
		}

		// NextHandler
		private void RegisterNextHandler(string text, Delegate handler, params object[] parameters)
		{
			this.nextHandler = handler;
			this.nextHandler_params = (parameters.Length == 0) ? null : parameters;
			View.SetNext(text, (handler != null));
		}

		// FinishHandler
		protected void RegisterFinishHandler(Delegate handler, params object[] parameters)
		{
			RegisterFinishHandler(Properties.Resources.WizardComplete, handler, parameters);
		}

		// FinishHandler
		private void RegisterFinishHandler(string text, Delegate handler, params object[] parameters)
		{
			this.finishHandler = handler;
			this.finishHandler_params = (parameters.Length == 0) ? null : parameters;
			View.SetFinish(text, (handler != null));
		}

		// CancelHandler
		protected void RegisterCancelHandler()
		{
			// The default cancel action closes the form.
			RegisterCancelHandler(new ClickHandler(this.CloseForm));
		}

		// CancelHandler
		protected void RegisterCancelHandler(Delegate handler, params object[] parameters)
		{
			RegisterCancelHandler(Properties.Resources.WizardCancel, handler, parameters);
		}

		// CancelHandler
		protected void RegisterCancelHandler(string text, Delegate handler, params object[] parameters)
		{
			this.cancelHandler = handler;
			this.cancelHandler_params = (parameters.Length == 0) ? null : parameters;
			View.SetCancel(text, (handler != null));
		}

		public void OnBackClicked()
		{
			// Calls the stored delegate late-bound with its stored arguments; arguments that do
			// not match its signature fail only at invocation time.
			backHandler.DynamicInvoke(backHandler_params);
		}

		public void OnNextClicked()
		{
			nextHandler.DynamicInvoke(nextHandler_params);
		}

		public void OnFinishClicked()
		{
			finishHandler.DynamicInvoke(finishHandler_params);
		}

		public void OnCancelClicked()
		{
			cancelHandler.DynamicInvoke(cancelHandler_params);
		}

		/// <summary>
		/// Returns the view in the property 'view'.
		/// When it is null it is created first.
		/// </summary>
		/// <typeparam name="T">Type of the view (interface). Should be a subclass of IView.</typeparam>
		/// <param name="view">IView reference used to lazily instantiate the view</param>
		/// <returns>The view given or created</returns>
		protected T GetView<T>(ref T view) where T : class, IView
		{
			return GetView<T>(ref view, null);
		}

		protected T GetView<T>(ref T view, System.Action<T> initiate) where T : class, IView
		{
			// Creates the view only on first use, and initiate runs only then, so subscriptions
			// made in it happen once per view.
			if (view == null)
			{
				view = ShellController.BootStrapper.CreateView<T>();
				Control control = view as Control;
				if (control != null)
					control.Parent = (Control)View;
				if (initiate != null)
					initiate(view);
			}
			return view;
		}

		#endregion
	}
}
