namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	///   Holds information regarding total-sums that together performs the amount related to a specific VAT-code.<br/>
	/// </summary>
	public class VatSpecifiedAmount
	{
		/// <summary>
		/// The code is captured once. An instance always belongs to that one code.
		/// </summary>
		private readonly VatCode _vatCode;
		private readonly string _name;

		public VatSpecifiedAmount(VatCode vatCode)
		{
			_vatCode = vatCode;
			// The name is copied when the instance is built, so later renames of the code are not
			// reflected. A null vatCode fails here with a NullReferenceException.
			_name = vatCode.Name;
		}

		/// <summary>
		///   Gets the name of the associated <see cref = "VatCode"/>.<br/>
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		///   Gets the <see cref = "VatCode"/> for this instance.<br/>
		/// </summary>
		public VatCode VatCode
		{
			get { return _vatCode; }
		}

		/// <summary>
		///   Gets or sets the total amount without VAT for this instance.<br/>
		/// </summary>
		public decimal Net { get; set; }

		/// <summary>
		///   Gets or sets the total amount of VAT for this instance.<br/>
		/// </summary>
		public decimal Vat { get; set; }

		/// <summary>
		///   Gets the total amount with VAT for this instance.<br/>
		/// </summary>
		public decimal Gross
		{
			// Gross is always derived, so it can never drift from Net and Vat.
			get { return Net + Vat; }
		}
	}
}
