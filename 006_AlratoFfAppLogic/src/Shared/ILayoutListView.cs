/*
 * Layout list contract: load layouts from a QueryResult and select one DocumentLayout.
 */
using DataObjects.NET;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface ILayoutListView : IControlView
    {
		void LoadList(QueryResult queryResult);
		void SelectLayout(DocumentLayout layout);
    }
}
