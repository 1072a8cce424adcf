/*
 * Control view holding a locate path, a create path, and which one is active.
 */
namespace Alrato.Ff.App.Logic {
	public interface ISelectDatabaseView : IControlView {
		SelectDatabaseController Controller { get; }

		string LocatePath { get; set; }
		string CreatePath { get; set; }
		bool IsLocatingDatabase { get; }
	}
}
