namespace Alrato.Ff.Core
{
	/// <summary>
	/// Names the part of an amount asked for; Gross is Net plus Vat.
	/// </summary>
	public enum VatComponent
	{
		/// <summary>
		/// Net amount, sans VAT.
		/// </summary>
		Net,

		/// <summary>
		/// VAT amount.
		/// </summary>
		Vat,

		/// <summary>
		/// Gross amount with the VAT amount, added to the net amount.
		/// </summary>
		Gross
	}
}
