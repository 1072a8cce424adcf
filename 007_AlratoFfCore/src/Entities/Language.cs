using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Services;
using Alrato.Data;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Represents a language definition.
	/// </summary>
	public abstract class Language : EntityBase
	{
		/// <summary>
		/// Gets or sets the name of the culture.
		/// </summary>
		[Length(5)]
		public abstract String CultureName { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
        [Indexed, Translatable, Nullable, Length(50)]
        public virtual String Name
        {
	        get { return (String)GetTranslatableProperty("Name"); }
            set { SetProperty("Name", value); }
        }

		/// <summary>
		/// Gets culture for which the name is defined.
		/// </summary>
		/// <seealso cref="SecurityService"/>
		[NotPersistent]
		public virtual Culture Culture
		{
			// The culture is looked up by name in the domain's cultures, so CultureName must match
			// one of them.
			get { return Domain.Cultures[CultureName]; }
			// Only the name is stored, and a null culture throws here.
			set { CultureName = value.Name; }
		}

		/// <summary>
		/// Gets the name in the given culture.
		/// </summary>
		public virtual String GetName(Culture c)
		{
			// Reads the stored name for exactly that culture, rather than the current translation.
			return (String)GetProperty(TypeHelper.PropertyName<Language>(l => l.Name), c);
		}

		/// <summary>
		/// Sets the name in the given culture.
		/// </summary>
		public virtual void SetName(Culture c, String name)
		{
			SetProtectedProperty(TypeHelper.PropertyName<Language>(l => l.Name), c, name);
		}

		/// <exclude />
		protected virtual void OnCreate(Culture culture, Object[] names)
		{
			Culture = culture;
			// The names array alternates a culture and a name. A trailing culture with no name
			// after it is ignored, and an odd element of the wrong type fails the cast.
			for (Int32 i = 0; i + 1 < names.Length; i += 2)
			{
				SetName((Culture)names[i], (String)names[i + 1]);
			}
		}

		/// <exclude />
		public override String ToString()
		{
			// Name is nullable, so this can return null.
			return Name;
		}

		// Constructors

		/// <exclude />
		protected Language()
		{
		}
	}
}
