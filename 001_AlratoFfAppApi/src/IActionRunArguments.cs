/*
 * Data handed to an action when it runs: the current context, the selection and a progress
 * callback.
 */
using System.Collections.Generic;

namespace Alrato.Ff.App.Api
{
    public interface IActionRunArguments
    {
        ApplicationContext Context { get; }

        IItem SelectedItem { get; }

        IEnumerable<IEntity> SelectedObjects { get; }

        ReportProgressHandler ReportProgress { get; }
    }
}
