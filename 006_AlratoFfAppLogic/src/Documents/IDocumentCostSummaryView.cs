/*
 * Contract for a view showing a document's cost, markup percent, markup amount and sales price,
 * with a caption and currency formatting.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using System.ComponentModel;


	public interface IDocumentCostSummaryView : IControlView
	{
		DocumentCostSummaryController Controller { get; }

		/// <summary>
		/// Hidden from designer serialization, so the Windows Forms designer does not write these
		/// runtime values into generated code.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		string Caption { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? Cost { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? MarkupPercent { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? MarkupAmount { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		decimal? SalesPrice { get; set; }

		void SetCurrencyFormat(string formatString, string editMask);
	}
}
