/*
 * Defines a currency by ISO code, sign and decimal counts, and keeps a display format and two edit
 * masks built from them. OnCreate fills the basic fields, fixes 2 normal and 4 detailed decimals,
 * then builds the strings once. After that, every property change outside creation rebuilds them.
 */
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
	public abstract class Currency : EntityBase
	{
		[Length(10)]
		[Indexed(Unique = true)]
		public abstract string IsoCode { get; set; }

		[Length(50)]
		public abstract string Name { get; set; }

		[Length(10)]
		public abstract string Sign { get; set; }

		public abstract bool SignBeforeNumber { get; set; }

		public abstract int DecimalsNormal { get; set; }

		public abstract int DecimalsDetailed { get; set; }

		[Length(100)]
		public abstract string FormatString { get; set; }

		[Length(100)]
		public abstract string EditMask { get; set; }

		[Length(100)]
		public abstract string EditMaskDetailed { get; set; }

		protected virtual void OnCreate(string isoCode, string name, string sign, bool beforeNumber)
		{
			IsoCode = isoCode;
			Name = name;
			Sign = sign;
			SignBeforeNumber = beforeNumber;
			DecimalsDetailed = 4;
			DecimalsNormal = 2;
			Update();
		}

		/// <summary>
		/// Skipped while IsCreating because the fields Update reads may still be unset, and
		/// OnCreate calls Update itself once they are filled.
		/// </summary>
		protected override void OnPropertyChanged(string name, Culture culture, object value)
		{
			if (!IsCreating)
				Update();
			base.OnPropertyChanged(name, culture, value);
		}

		private void Update()
		{
			string signEscaped = GetEscapedSign(Sign);
			// With sign "$" before the number, 2 normal and 4 detailed decimals this gives
			// \$#,###,##0.00##. The '#' run is DecimalsDetailed minus DecimalsNormal long, so
			// DecimalsDetailed below DecimalsNormal makes new string throw.
			FormatString = (SignBeforeNumber ? signEscaped : string.Empty) + "#,###,##0." + new string('0', DecimalsNormal) + new string('#', DecimalsDetailed - DecimalsNormal) + (SignBeforeNumber ? string.Empty : " " + signEscaped);
			// The masks place the sign the same way. The normal mask has DecimalsNormal digit
			// slots, e.g. {LOC}\$-nnn,nnn,nnn.nn, and the detailed one below has DecimalsDetailed
			// slots.
			EditMask = "{LOC}" + (SignBeforeNumber ? signEscaped : string.Empty) + "-nnn,nnn,nnn." + new string('n', DecimalsNormal) + (SignBeforeNumber ? string.Empty : " " + signEscaped);
			EditMaskDetailed = "{LOC}" + (SignBeforeNumber ? signEscaped : string.Empty) + "-nnn,nnn,nnn." + new string('n', DecimalsDetailed) + (SignBeforeNumber ? string.Empty : " " + signEscaped);
		}

		/// <summary>
		/// Puts a backslash before every character so the format and masks take the sign literally:
		/// "$" becomes "\$", and an empty sign gives an empty string.
		/// </summary>
		public static string GetEscapedSign(string sign)
		{
			string returnValue = string.Empty;
			foreach (char c in sign)
				returnValue += @"\" + c;
			return returnValue;
		}

		#region Overrides

		public override string ToString()
		{
			return IsoCode;
		}

		public override DataObject SecurityParent
		{
			get
			{
					// Security is disabled only while the currency container is fetched from the
					// session's SecurityService.
					using (CreateSecurityDisabler())
					return Session.GetService<SecurityService>().CurrencyContainer;
			}
		}

		#endregion
	}
}
