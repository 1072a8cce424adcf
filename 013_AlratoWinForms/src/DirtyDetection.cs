using System;
namespace Alrato.WinForms
{
	/// <summary>
	/// Called when the object senser is changed
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	public delegate void DirtyEventHandler(object sender, DirtyEventArgs e);

	public class DirtyEventArgs : EventArgs
	{
		/// <summary>
		/// Dirty unless the constructor sets it otherwise.
		/// </summary>
		public readonly bool IsDirty = true;

		public DirtyEventArgs(bool isDirty)
		{
			this.IsDirty = isDirty;
		}

		public DirtyEventArgs()
		{ }
	}
}
