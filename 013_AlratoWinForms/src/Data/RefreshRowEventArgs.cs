/*
 * Event data naming the data-source row that should be refreshed; the row is fixed at
 * construction.
 */
using System;
using Infragistics.Win.UltraWinDataSource;

namespace Alrato.WinForms.Data
{
	public class RefreshRowEventArgs : EventArgs
	{
		private readonly UltraDataRow row;

		public UltraDataRow Row
		{
			get { return row; }
		}

		public RefreshRowEventArgs(UltraDataRow row)
		{
			this.row = row;
		}
	}
}
