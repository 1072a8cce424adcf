using System.ComponentModel;

namespace Alrato.WinForms
{
	/// <summary>
	/// Can be implemented in any object containing no matter how many controls, so this event needs to catch events from controls that are no notified of dirty events themselves. 
	/// IDirtyNeedsPrepare.SetUpDirtyDetection, needs to be called every time the event sink is changed/set
	/// </summary>
	public interface IDirtyDetection
	{
		/// <summary>
		/// Marks which controls or containers report unsaved edits through Dirty.
		/// </summary>
		[DefaultValue(true)]
		bool EnableDirtyDetection { get; }
		bool EnableDirtyDetectionForChildren { get; }
		event DirtyEventHandler Dirty;
	}
}
