using Alrato.Data.Entities;
#region Using Directives

using System;
using DataObjects.NET.Attributes;

#endregion

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	///   Represents a unit of measure, identified by its code.<br/>
	/// </summary>
	public abstract class Unit : OwnedEntity
	{
		/// <summary>
		///   Gets the code of this <see cref = "Unit" />.<br/>
		/// </summary>
		[Length(50)]
		public abstract string Code { get; }

		/// <summary>
		///   Gets the name of this <see cref = "Unit" />.<br/>
		/// </summary>
		
		[Translatable]
		[Length(64)]
		[Nullable]
		public virtual string Name
		{
			get
			{
				// The stored value may be null or empty.
				var name = (string)GetProperty("Name");
				// An empty or missing name shows as the code. For example, a unit with code "kg"
				// and no name displays "kg".
				return string.IsNullOrEmpty(name) ? Code : name;
			}
			set
			{
				// The comparison is against the displayed name, so setting the name to the code
				// while no name is stored writes nothing, and it stays empty.
				if (value != Name)
				{
					SetProperty("Name", value);
				}
			}
		}

		protected virtual void OnCreate(DataObjectCollection<Unit> collection, string code, string name)
		{
			if (collection == null) throw new ArgumentNullException("collection");
			// An empty code is rejected with ArgumentNullException too, because Code is the
			// identity shown when no name is set.
			if (String.IsNullOrEmpty(code)) throw new ArgumentNullException("code");
			// The owner is set from the collection before the code and name, and the unit is added
			// to the collection only after it is fully initialised.
			OnCreate(collection.Owner);
			SetProtectedProperty("Code", code);
			Name = name;
			// The unit joins the collection last, so a failure in the steps above never leaves a
			// half-built unit in it.
			collection.Add(this);
		}

		/// <returns>The code of this unit.</returns>
		public override string ToString()
		{
			return Code;
		}
	}
}
