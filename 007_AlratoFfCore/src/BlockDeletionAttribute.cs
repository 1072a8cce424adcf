using System;

namespace Alrato.Ff.Core
{
	/// <summary>
	/// Marks a persistent reference whose target may not be deleted while it is set;
	/// BlockDeletionService looks for it when a reference is cleared by a delete.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class BlockDeletionAttribute : Attribute
	{
	}
}
