/*
 * Contract for an item calculation view. It shows cost, markup and sales price both in total and
 * per unit, along with quantities, a caption, an enabled state and currency formats.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using System.ComponentModel;

	using Alrato.Ff.App.Api;


	public interface ISalesItemCalculationView : IControlView
	{
		SalesItemCalculationController Controller { get; }
		decimal? Cost { get; set; }
		decimal? MarkupPercent { get; set; }
		decimal? MarkupAmount { get; set; }
		decimal? SalesPrice { get; set; }

		/// <summary>
		/// Hidden from Windows Forms designer serialization, so these runtime values are not
		/// written into designer-generated code.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		string Caption { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? UnitSalesPrice { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? UnitCost { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? UnitMarkupAmount { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? Quantity { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? Quantity2 { get; set; }

		void SetEnabled(bool enabled);
		/// <summary>
		/// Takes a second, detailed edit mask in addition to the normal one.
		/// </summary>
		void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed);
	}
}
