/*
 * Plain value type grouping an invoice, a description and an amount.
 */
using System;
using Alrato.Common;

namespace Alrato.Ff.Core.Entities
{
	public struct ClaimAdjustment
	{
		public Invoice Invoice;
		public String Description;
		public Decimal Amount;
	}
}
