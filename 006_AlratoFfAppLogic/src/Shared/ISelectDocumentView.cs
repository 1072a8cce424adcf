/*
 * Document selection contract: its controller, loading a sequence of Document entities, and
 * reading the selected document's id as a long.
 */
using System.Collections.Generic;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface ISelectDocumentView : IControlView
	{
		SelectDocumentController Controller { get; }
		long SelectedDocumentId { get; }
		void LoadDocuments(IEnumerable<Document> documents);
	}
}
