namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.Core.Entities;

	/// <summary>
	/// Editor for a document's message texts.
	/// </summary>
	public interface IDocumentMessagesView : IControlView
	{
		DocumentMessagesController Controller { get; }
		void SetDataBinding(Document document);
		/// <summary>
		/// Registers a named function that users can insert into message templates, shown under the
		/// given caption.
		/// </summary>
		void RegisterTemplateFunction(string functionName, string caption);
	}
}
