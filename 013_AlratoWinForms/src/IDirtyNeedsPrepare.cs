namespace Alrato.WinForms
{
	/// <summary>
	/// This function should be call whenever a change in the event sink happens, in order for it to work.
	/// </summary>
	public interface IDirtyNeedsPrepare
	{
		/// <summary>
		/// Attaches the change handlers to the current event source.
		/// </summary>
		void SetUpDirtyDetection();
	}
}
