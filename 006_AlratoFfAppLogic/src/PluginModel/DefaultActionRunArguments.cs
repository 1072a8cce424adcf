/*
 * Holds the fixed inputs an action receives when it runs: the application context, the selected
 * entities, the selected item and a progress callback, all set once by a constructor.
 */
using System.Collections.Generic;
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
	public class DefaultActionRunArguments : IActionRunArguments
	{
		/// <summary>
		/// Chains to the full constructor with a no-op reporter, so ReportProgress can be invoked
		/// without a null check.
		/// </summary>
		public DefaultActionRunArguments(ApplicationContext context, IEnumerable<IEntity> selectedObjects, IItem selectedItem)
            : this(context, selectedObjects, selectedItem, DummyReporting)
		{
		}

        /// <summary>
        /// Ignores every progress report it receives.
        /// </summary>
        private static void DummyReporting(int current, int maximum, string text)
        {
        }

        public DefaultActionRunArguments(ApplicationContext context, IEnumerable<IEntity> selectedObjects, IItem selectedItem, ReportProgressHandler reportProgress)
		{
			Context = context;
			SelectedObjects = selectedObjects;
			ReportProgress = reportProgress;
			SelectedItem = selectedItem;
		}

		#region IActionRunArguments Members

		public ApplicationContext Context
		{
			get;
			private set;
		}

	    public IItem SelectedItem
	    {
	        get;
	        private set;
	    }

	    public IEnumerable<IEntity> SelectedObjects
		{
			get;
			private set;
		}

		public ReportProgressHandler ReportProgress
		{
			get;
			private set;
		}

		#endregion
	}
}
