using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Defines the structure of the <see cref="CashDiscount">cash discount</see> by seperating the amount over the <see cref="VatCode"/>s.
	/// </summary>
	public abstract class CashDiscountItem : EntityBase
	{
		/// <summary>
		/// Gets the <see cref="CashDiscount"/> where this item belongs to. 
		/// </summary>
		/// <value>The parent cash discount.</value>
		public abstract CashDiscount Parent { get; }

		/// <summary>
		/// Gets the <see cref="Entities.VatCode"/> that defines the VAT for this item.
		/// </summary>
		/// <value>The VAT code.</value>
		[BlockDeletion]
		public abstract VatCode VatCode { get; }

		/// <summary>
		/// Gets the net value of this item.
		/// </summary>
		/// <value>The net value.</value>
		public abstract decimal Net { get; }

		/// <summary>
		/// Gets the VAT value of this item.
		/// </summary>
		/// <value>The VAT value.</value>
		public abstract decimal Vat { get; }

		/// <summary>
		/// Gets the <see cref="VatSpecifiedAmount"/> of this item.
		/// </summary>
		/// <param name="zone">The <see cref="VatZone"/> is being used for VAT validation.</param>
		/// <param name="date">The <see cref="DateTime"/> is being used for VAT validation.</param>
		/// <returns>The vat specified amount.</returns>
		public virtual VatSpecifiedAmount GetVatSpecifiedAmount(VatZone zone, DateTime date)
		{
			if(zone == null)
				throw new System.ArgumentNullException("zone");

			// Zone and date are not used beyond the null check; the stored item amounts are
			// returned as they are.
			return new VatSpecifiedAmount(VatCode) { Net = Net, Vat = Vat };
		}

		/// <summary>
		/// Raises the <see cref="EntityBase.Create">DO.NET Create event</see>.
		/// </summary>
		/// <exception cref="ArgumentNullException">The given <paramref name="parent"/> or <paramref name="vatCode"/> is <see langword="null"/>.</exception>
       	protected virtual void OnCreate(CashDiscount parent, VatCode vatCode, decimal net, decimal vat)
		{
			if(parent == null)
				throw new ArgumentNullException("parent");
			if(vatCode == null)
				throw new ArgumentNullException("vatCode");

			// Every value is set once at creation; there are no public setters.
			SetProtectedProperty("Parent", parent);
			SetProtectedProperty("VatCode", vatCode);
			SetProtectedProperty("Net", net);
			SetProtectedProperty("Vat", vat);
		}
	}
}
