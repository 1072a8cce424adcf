// Stand-in for Infragistics.Win.UltraWinMaskedEdit, written from WinfraMaskedEditor (013): a masked text box
// that raises ValueChanged when its text changes.
using System;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinMaskedEdit
{
	public class UltraMaskedEdit : MaskedTextBox
	{
		public event EventHandler ValueChanged;

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
	}
}
