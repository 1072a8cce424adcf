using System;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// A collection of VatCodeReference.
	/// </summary>
    public abstract class VatCodeReferenceCollection : DataObjectCollection<VatCodeReference>
	{
		/// <exclude/>
		protected VatCodeReferenceCollection(Type itemType) : base(itemType) { }

		/// <summary>
		/// Finds the first reference for the given <see cref="VatZone"/>.
		/// </summary>
		public virtual VatCodeReference FindByRegion(VatZone zone)
		{
			// Returns the first match in collection order, whatever its group or validity period;
			// null if no reference has this zone.
			foreach (VatCodeReference reference in this)
				if (reference.Zone == zone)
					return reference;

			return null;
		}
	}
}
