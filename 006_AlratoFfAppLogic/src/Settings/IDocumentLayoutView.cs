/*
 * View contract that pairs a layout list controller with a document layout editor controller.
 */
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface IDocumentLayoutView : IControlView
    {
        LayoutListController List { get; }
        EditDocumentLayoutController Editor { get; }
    }
}
