/*
 * Adds VAT context to an account entry: a document status, a VAT zone and mode, and computed net,
 * VAT and gross turnover with a VAT specification list.
 */
using Alrato.Data.Entities;
using System.Collections.Generic;
using Alrato.Ff.Core;
using DataObjects.NET.Attributes;

namespace Alrato.Ff.Core.Entities
{
	public interface ITurnoverEntry : IAccountEntry
	{
		DocumentStatus Status { get; }

		VatZone VatZone { get; }

		VatMode VatMode { get; }

		[NotPersistent]
		decimal TurnoverNet { get; }

		[NotPersistent]
		decimal TurnoverVat { get; }

		[NotPersistent]
		decimal TurnoverGross { get; }

		[NotPersistent]
		IList<VatSpecifiedAmount> VatSpecification { get; }
	}
}
