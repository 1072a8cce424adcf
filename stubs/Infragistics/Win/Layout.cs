// Stand-in for Infragistics.Win.Layout, written from WinfraQueryNavigator (013): the constraint that
// UltraGridBagLayoutManager lays a control out by.
namespace Infragistics.Win.Layout
{
	public enum FillType
	{
		None,
		Horizontal,
		Vertical,
		Both
	}

	public class GridBagConstraint
	{
		public FillType Fill { get; set; }
	}
}
